// Stand-in for the app's back end, which cannot be had: its side of blob storage. The blobs are in
// azurite (the Azure Storage emulator); the server makes its containers and hands out service SAS
// URLs signed with the emulator's account key, as the app's blob-token API does.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Meldaza.Server
{
    public class Blobs
    {
        private const string Version = "2021-08-06";
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly string _endpoint;
        private readonly string _account;
        private readonly byte[] _key;
        private readonly HashSet<string> _made = new();

        public Blobs(IConfiguration settings)
        {
            _endpoint = settings["BlobEndpoint"].TrimEnd('/');
            _account = settings["AccountName"];
            _key = Convert.FromBase64String(settings["AccountKey"]);
        }

        private static string Expiry(TimeSpan life) => (DateTimeOffset.UtcNow + life).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);

        private string Signature(string text) => Uri.EscapeDataString(Convert.ToBase64String(HMACSHA256.HashData(_key, Encoding.UTF8.GetBytes(text))));

        /// <summary>Service SAS of a container (blob null) or of one blob; permissions such as "rl" or "racwl".</summary>
        private string Sas(string container, string blob, string permissions, TimeSpan life)
        {
            var expiry = Expiry(life);
            var resource = "/blob/" + _account + "/" + container + (blob == null ? "" : "/" + blob);
            var kind = blob == null ? "c" : "b";
            var text = string.Join("\n", permissions, "", expiry, resource, "", "", "", Version, kind, "", "", "", "", "", "", "");
            return $"sv={Version}&se={Uri.EscapeDataString(expiry)}&sr={kind}&sp={permissions}&sig={Signature(text)}";
        }

        public string ContainerUrl(string container, string permissions) => $"{_endpoint}/{container}?{Sas(container, null, permissions, TimeSpan.FromHours(2))}";

        public string BlobUrl(string container, string blob, string permissions) => $"{_endpoint}/{container}/{blob}?{Sas(container, blob, permissions, TimeSpan.FromHours(2))}";

        /// <summary>Makes the container once (an account SAS allowing container creation).</summary>
        public async Task EnsureContainerAsync(string container)
        {
            lock (_made)
                if (_made.Contains(container))
                    return;
            var expiry = Expiry(TimeSpan.FromMinutes(5));
            var text = string.Join("\n", _account, "c", "b", "c", "", expiry, "", "", Version, "", "");
            var url = $"{_endpoint}/{container}?restype=container&sv={Version}&ss=b&srt=c&sp=c&se={Uri.EscapeDataString(expiry)}&sig={Signature(text)}";
            using var response = await _http.PutAsync(url, null);
            if (!response.IsSuccessStatusCode && response.StatusCode != System.Net.HttpStatusCode.Conflict)
                throw new InvalidOperationException($"blob storage refused to make container {container}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            lock (_made)
                _made.Add(container);
        }

        /// <summary>The blob's last change, or null when it does not exist.</summary>
        public async Task<DateTimeOffset?> LastModifiedAsync(string container, string blob)
        {
            await EnsureContainerAsync(container);
            using var request = new HttpRequestMessage(HttpMethod.Head, BlobUrl(container, blob, "r"));
            using var response = await _http.SendAsync(request);
            return response.IsSuccessStatusCode ? response.Content.Headers.LastModified ?? DateTimeOffset.UtcNow : null;
        }

        public async Task<bool> ExistsAsync(string container, string blob) => await LastModifiedAsync(container, blob) != null;

        /// <summary>The blob's text, or null when it does not exist.</summary>
        public async Task<string> ReadTextAsync(string container, string blob) =>
            await ReadBytesAsync(container, blob) is byte[] bytes ? new StreamReader(new MemoryStream(bytes)).ReadToEnd() : null;

        /// <summary>The blob's bytes, or null when it does not exist.</summary>
        public async Task<byte[]> ReadBytesAsync(string container, string blob)
        {
            await EnsureContainerAsync(container);
            using var response = await _http.GetAsync(BlobUrl(container, blob, "r"));
            return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync() : null;
        }

        /// <summary>Writes the blob (a block blob), over the one there.</summary>
        public async Task WriteAsync(string container, string blob, byte[] content)
        {
            await EnsureContainerAsync(container);
            using var request = new HttpRequestMessage(HttpMethod.Put, BlobUrl(container, blob, "cw")) { Content = new ByteArrayContent(content) };
            request.Headers.Add("x-ms-blob-type", "BlockBlob");
            using var response = await _http.SendAsync(request);
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException($"blob storage refused to write {container}/{blob}: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
        }
    }
}
