using http_shared.Services;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v1;
using V2 = oauth_shared.Services.OpenAPI.v2;
using V3 = oauth_shared.Services.OpenAPI.v3;

namespace Meldaza.Tests.OAuth;

/// <summary>
/// oauth_shared's services through the http_shared clients, against a stand-in of the login server that
/// MELDAZA_SERVER_URL points at: how an answer, each error phrase, a 401 and no connection become
/// the status response the callers read.
/// </summary>
[Collection("MELDAZA_SERVER_URL")]
public class OAuthServicesTests : IDisposable
{
    private readonly FakeLoginServer _server = new();
    private readonly FakeDevice _device = FakeDevice.Create();
    private readonly DryIoc.IContainer _container;
    /// <summary>
    /// Counts client-credentials grants. Each gets a new token, app-1, app-2 and so on, so tests
    /// can tell how many were requested.
    /// </summary>
    private int _appTokens;

    public OAuthServicesTests()
    {
        // Only the token endpoint answers by default. Every other path gets 404 until Route adds
        // it.
        _server.Answer = (path, body) => path == "/connect/token" ? Token(body) : (404, "");
        _container = _device.Container();
    }

    public void Dispose() => _server.Dispose();

    /// <summary>
    /// Password grants succeed only with "secret" and issue refresh token r1. Refreshing r1 issues
    /// r2. Any other form, including a refresh with r2, gets 400 invalid_grant.
    /// </summary>
    private (int, string) Token(string form)
    {
        if (form.Contains("grant_type=client_credentials"))
            return (200, $"{{\"access_token\":\"app-{++_appTokens}\",\"expires_in\":3600,\"token_type\":\"Bearer\"}}");
        if (form.Contains("grant_type=password") && form.Contains("password=secret"))
            return (200, $"{{\"access_token\":\"{FakeLoginServer.Jwt("user-42")}\",\"refresh_token\":\"r1\",\"expires_in\":3600,\"token_type\":\"Bearer\"}}");
        if (form.Contains("refresh_token=r1"))
            return (200, $"{{\"access_token\":\"{FakeLoginServer.Jwt("user-42")}\",\"refresh_token\":\"r2\",\"expires_in\":3600,\"token_type\":\"Bearer\"}}");
        return (400, "{\"error\":\"invalid_grant\"}");
    }

    /// <summary>
    /// Each route is added in front of the earlier handler. Its path gets the new answer, and every
    /// other path falls through unchanged.
    /// </summary>
    private void Route(string route, int status, string json)
    {
        var previous = _server.Answer;
        _server.Answer = (path, body) => path == route ? (status, json) : previous(path, body);
    }

    /// <summary>
    /// A new client on each call, all sharing the one container.
    /// </summary>
    private UserAccountService Accounts() => new(new HttpClientIdentity(new HttpClient(), _container));

    /// <summary>
    /// The address is mixed case on purpose: the account is expected to store it in lower case.
    /// </summary>
    private async Task<(UserContactService, HttpClientAccount)> SignedInContacts()
    {
        var account = new HttpClientAccount(new HttpClient(), _container);
        await account.ConnectToAccountAsync("Ann@Example.org", "secret");
        return (new UserContactService(account), account);
    }

    [Fact]
    public async Task ServerAnswerBecomesTheItem_WithTheAppToken()
    {
        Route("/api/v1/account/status", 200, "{\"accountStatus\":2}");

        var response = await Accounts().GetAccountStatusAsync(new EmailDTO { Email = "ann@example.org" });

        Assert.True(response.Success);
        Assert.Equal(AccountStatusType.Activated, response.Item.AccountStatus);
        var request = Assert.Single(_server.RequestsTo("/api/v1/account/status"));
        // app-1 shows the call used the first app token, with no second grant.
        Assert.Equal("Bearer app-1", request.Authorization);
        // The body is sent with the camelCase property name "email".
        Assert.Contains("\"email\":\"ann@example.org\"", request.Body);
    }

    [Theory]
    [InlineData("/api/v1/account/status", "User not found", "UserNotFound")]
    [InlineData("/api/v1/account/status", "Backup Account not allowed", "BackupAccountNotAllowed")]
    [InlineData("/api/v1/account/create", "User exists", "UserExists")]
    [InlineData("/api/v1/account/create", "RGDP must be validated", "RGDPNotValidated")]
    [InlineData("/api/v1/account/sendcode", "Wrong Account status", "WrongAccountStatus")]
    [InlineData("/api/v2/backup/create", "BackUp exists", "BackUpExists")]
    [InlineData("/api/v2/backup/create", "User status not found", "UserStatusNotFound")]
    [InlineData("/api/v2/backup/create", "User backup found", "UserBackupStatusFound")]
    [InlineData("/api/v2/backup/status", "BackUp not found", "BackUpNotFound")]
    [InlineData("/api/v2/backup/status", "Backup Status not found", "BackupStatusNotFound")]
    [InlineData("/api/v2/backup/sendcode", "Wrong BackUp status", "WrongBackupStatus")]
    [InlineData("/api/v3/contact/pseudotoken", "User locked", "UserLocked")]
    [InlineData("/api/v3/contact/pseudotoken", "Pseudo not found", "PseudoNotFound")]
    [InlineData("/api/v3/contact/get", "Contact not found", "ContactNotFound")]
    public async Task ErrorPhraseSetsItsFlagAlone(string route, string phrase, string flag)
    {
        Route(route, 400, $"{{\"statusCode\":400,\"message\":\"{phrase}\"}}");
        var backups = new UserBackupService(new HttpClientIdentity(new HttpClient(), _container));
        // Signs in for every case so all rows share the same setup, even those that never use
        // contacts.
        var (contacts, _) = await SignedInContacts();

        object response = route switch
        {
            "/api/v1/account/status" => await Accounts().GetAccountStatusAsync(new EmailDTO { Email = "ann@example.org" }),
            "/api/v1/account/create" => await Accounts().CreateNewAccountAsync(new NewAccountDTO { Email = "ann@example.org" }),
            "/api/v1/account/sendcode" => await Accounts().AccountSendCodeAsync(new NewCodeDTO { Email = "ann@example.org" }),
            "/api/v2/backup/create" => await backups.CreateNewBackupAsync(new V2.NewBackUpDTO { BackupEmail = "bob@example.org" }),
            "/api/v2/backup/status" => await backups.GetBackUpStatusAsync(new V2.BackUpDTO { BackUpEmail = "bob@example.org" }),
            "/api/v2/backup/sendcode" => await backups.BackUpSendCodeAsync(new V2.BackUpDTO { BackUpEmail = "bob@example.org" }),
            "/api/v3/contact/pseudotoken" => await contacts.GetPseudoTokenAsync(),
            _ => await contacts.GetContactAsync(new V3.RequestContactDTO { ContactID = "c1" }),
        };

        // The flags are public bool fields. Success is a property, so it is not among them. Each
        // phrase must set exactly one flag.
        var flags = response.GetType().GetFields().Where(f => f.FieldType == typeof(bool)).ToDictionary(f => f.Name, f => (bool)f.GetValue(response)!);
        Assert.Equal(new[] { flag }, flags.Where(f => f.Value).Select(f => f.Key));
        Assert.False((bool)response.GetType().GetProperty("Success")!.GetValue(response)!);
    }

    [Fact]
    public async Task Unauthorized_AsksANewAppTokenAndSaysNotAuthorized()
    {
        // The 401 decides the result even though the message reads "User not found".
        Route("/api/v1/account/rgdp/status", 401, "{\"statusCode\":401,\"message\":\"User not found\"}");

        var response = await Accounts().GetRGDPStatusAsync(new EmailDTO { Email = "ann@example.org" });

        Assert.True(response.NotAuthorized);
        Assert.False(response.UserNotFound);
        // One app token for the call and a second one requested after the 401.
        Assert.Equal(2, _appTokens);
    }

    [Fact]
    public async Task NotConnected_SendsNothing()
    {
        var (contacts, _) = await SignedInContacts();
        // Goes offline only after sign-in, so the sign-in's token requests are the only traffic.
        _device.Online = false;

        var status = await Accounts().GetAccountStatusAsync(new EmailDTO { Email = "ann@example.org" });
        var list = await contacts.ListContactsAsync();

        Assert.True(status.NotConnected && !status.Success);
        Assert.Equal("Not connected.", status.Message);
        // The contact list comes back null when offline instead of a status response.
        Assert.Null(list);
        Assert.All(_server.Requests, r => Assert.Equal("/connect/token", r.Path));
    }

    [Fact]
    public async Task BackupAddressCheck_KeepsTheStatusNumber()
    {
        // The numeric emailAddressStatus maps to its enum value.
        Route("/api/v2/backup/validateemail", 200, "{\"emailAddressStatus\":2}");

        var response = await new UserBackupService(new HttpClientIdentity(new HttpClient(), _container)).ValidateEmailAddressAsync(new V2.BackUpDTO { BackUpEmail = "bob@example.org" });

        Assert.True(response.Success);
        Assert.Equal(EmailAddressStatusType.VALID, response.Item.EmailAddressStatus);
    }

    [Fact]
    public async Task ContactCalls_GoAsTheSignedInUser_AndA401RefreshesTheTokens()
    {
        // The share route answers 401 with an empty body.
        Route("/api/v3/contact/share", 401, "");
        var (contacts, account) = await SignedInContacts();
        Assert.Equal("user-42", account.UserID);
        Assert.Equal("ann@example.org", account.UserName);
        var signedInToken = account.AccessToken;

        var share = await contacts.ShareWithContactsAsync(new V3.SharingItemDTO { ItemId = "n1", ListOfContactId = new() { "c1" }, TableType = V3.TableTypeDef.Card });

        Assert.True(share.NotAuthorized);
        // The call went out with the sign-in token. The 401 then made the client refresh r1 into
        // r2.
        Assert.Equal("Bearer " + signedInToken, _server.RequestsTo("/api/v3/contact/share")[0].Authorization);
        Assert.Equal("r2", account.RefreshToken);
        Assert.False(account.IsDisconnected);

        // The server now refuses the refresh token: the user is signed out.
        await account.TryAuthentificateOrDisconnect();
        Assert.True(account.IsDisconnected);
    }
}
