/*
 * Gives the OAuth tests a local HTTP endpoint and a platform handler that only answers
 * connectivity questions. FakeLoginServer picks a free loopback port, starts an HttpListener on
 * it, points MELDAZA_SERVER_URL at it and serves on a background task. That task records each
 * request, then replies with whatever the settable Answer delegate returns. Dispose clears the
 * variable and closes the listener, which ends the serving loop. FakeDevice is a DispatchProxy
 * over IMobilePlatformHandler that returns Online for IsInternetConnected and completed tasks or
 * null for other calls; Container registers it in a new DryIoc container.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using DryIoc;
using mobile_handler.Domain.Platform.Handlers;

namespace Meldaza.Tests.OAuth;

/// <summary>
/// An HttpListener on 127.0.0.1 that MELDAZA_SERVER_URL points at while a test runs: it records
/// each request and answers with Answer(path, body) as (status, JSON).
/// </summary>
public sealed class FakeLoginServer : IDisposable
{
    private readonly HttpListener _listener = new();
    /// <summary>
    /// The serving task adds to this list while tests read it, so every access locks the list
    /// itself.
    /// </summary>
    public List<(string Path, string Authorization, string Body)> Requests { get; } = new();
    /// <summary>
    /// Called on the serving task once per request, with the path and raw body; until a test
    /// replaces it, every path gets 404 and an empty body.
    /// </summary>
    public Func<string, string, (int Status, string Json)> Answer { get; set; } = (path, body) => (404, "");

    public FakeLoginServer()
    {
        // Binding port 0 lets the system choose a free loopback port; the probe is stopped at once
        // so HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        // Set process-wide without the trailing slash the prefix needs, so clients built after
        // this point read the listener's address.
        Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", $"http://127.0.0.1:{port}");
        _ = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, and that ends the loop
            // without an error.
            try { context = await _listener.GetContextAsync(); } catch (Exception) { return; }
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            var path = context.Request.Url!.AbsolutePath;
            // The Authorization entry is null when the request has no such header.
            lock (Requests) Requests.Add((path, context.Request.Headers["Authorization"], body));
            var (status, json) = Answer(path, body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            var bytes = Encoding.UTF8.GetBytes(json);
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public List<(string Path, string Authorization, string Body)> RequestsTo(string path)
    {
        // A copy is taken under the lock, so callers can enumerate it while requests keep
        // arriving.
        lock (Requests) return Requests.Where(r => r.Path == path).ToList();
    }

    /// <summary>
    /// An unsigned JWT with these claims, as the token endpoint hands out.
    /// </summary>
    public static string Jwt(string sub, int expiresInSeconds = 3600)
    {
        // Base64url as JWT segments use it: padding stripped, '+' and '/' replaced by '-' and '_'.
        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var exp = DateTimeOffset.UtcNow.AddSeconds(expiresInSeconds).ToUnixTimeSeconds();
        // The header, the payload and an empty signature are joined by dots, so the token ends
        // with a dot.
        return B64("{\"alg\":\"none\"}") + "." + B64($"{{\"sub\":\"{sub}\",\"exp\":{exp}}}") + ".";
    }

    public void Dispose()
    {
        // Cleared before the listener closes, so later code no longer resolves to this port.
        Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", null);
        _listener.Close();
    }
}

/// <summary>
/// The platform handler the clients ask for connectivity: online or not as set; every other
/// member does nothing.
/// </summary>
public class FakeDevice : DispatchProxy
{
    public bool Online { get; set; } = true;

    /// <summary>
    /// DispatchProxy.Create returns a generated type that derives from FakeDevice and implements
    /// the interface, so the cast through object reaches the Online flag.
    /// </summary>
    public static FakeDevice Create() => (FakeDevice)(object)Create<IMobilePlatformHandler, FakeDevice>();

    /// <summary>
    /// A container holding this device, as the platform registers it.
    /// </summary>
    public IContainer Container()
    {
        var container = new Container();
        // Registered under the interface, which is how clients resolve the platform handler.
        container.RegisterInstance((IMobilePlatformHandler)(object)this);
        return container;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        // Matched by name only, so any overload with this name also gets Online.
        if (targetMethod.Name == nameof(IMobilePlatformHandler.IsInternetConnected))
            return Online;
        var type = targetMethod.ReturnType;
        if (type == typeof(Task))
            return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new object[] { null });
        // Void and reference-returning members get null.
        return null;
    }
}
