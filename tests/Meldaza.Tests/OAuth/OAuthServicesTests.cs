using http_shared.Services;
using oauth_shared.Services;
using oauth_shared.Services.OpenAPI.v1;
using V2 = oauth_shared.Services.OpenAPI.v2;
using V3 = oauth_shared.Services.OpenAPI.v3;

namespace Meldaza.Tests.OAuth;

/// <summary>
/// 004's services through the http_shared clients, against a stand-in of the login server that
/// MELDAZA_SERVER_URL points at: how an answer, each error phrase, a 401 and no connection become
/// the status response the callers read.
/// </summary>
[Collection("MELDAZA_SERVER_URL")]
public class OAuthServicesTests : IDisposable
{
    private readonly FakeLoginServer _server = new();
    private readonly FakeDevice _device = FakeDevice.Create();
    private int _appTokens;

    public OAuthServicesTests()
    {
        _server.Answer = (path, body) => path == "/connect/token" ? Token(body) : (404, "");
    }

    public void Dispose() => _server.Dispose();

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

    private void Route(string route, int status, string json)
    {
        var token = _server.Answer;
        _server.Answer = (path, body) => path == route ? (status, json) : token(path, body);
    }

    private UserAccountService Accounts() => new(new HttpClientIdentity(new HttpClient(), _device));

    private async Task<(UserContactService, HttpClientAccount)> SignedInContacts()
    {
        var account = new HttpClientAccount(new HttpClient(), _device);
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
        Assert.Equal("Bearer app-1", request.Authorization);
        Assert.Contains("\"email\":\"ann@example.org\"", request.Body);
    }

    [Fact]
    public async Task ErrorPhraseOfEachApiSetsItsFlag()
    {
        Route("/api/v1/account/sendcode", 400, "{\"statusCode\":400,\"message\":\"Wrong Account status\"}");
        Route("/api/v2/backup/create", 409, "{\"statusCode\":409,\"message\":\"BackUp exists\"}");
        Route("/api/v3/contact/pseudotoken", 404, "{\"statusCode\":404,\"message\":\"Pseudo not found\"}");

        var code = await Accounts().AccountSendCodeAsync(new NewCodeDTO { Email = "ann@example.org", CodeType = CodeType.Activation });
        var backup = await new UserBackupService(new HttpClientIdentity(new HttpClient(), _device)).CreateNewBackupAsync(new V2.NewBackUpDTO { PrimaryEmail = "ann@example.org", BackupEmail = "bob@example.org" });
        var (contacts, _) = await SignedInContacts();
        var pseudo = await contacts.GetPseudoTokenAsync();

        Assert.True(!code.Success && code.WrongAccountStatus && !code.UserNotFound && !code.NotAuthorized);
        Assert.True(!backup.Success && backup.BackUpExists && !backup.UserStatusNotFound);
        Assert.True(!pseudo.Success && pseudo.PseudoNotFound && !pseudo.UserLocked);
    }

    [Fact]
    public async Task Unauthorized_AsksANewAppTokenAndSaysNotAuthorized()
    {
        Route("/api/v1/account/rgdp/status", 401, "{\"statusCode\":401,\"message\":\"User not found\"}");

        var response = await Accounts().GetRGDPStatusAsync(new EmailDTO { Email = "ann@example.org" });

        Assert.True(response.NotAuthorized);
        Assert.False(response.UserNotFound);
        Assert.Equal(2, _appTokens);
    }

    [Fact]
    public async Task NotConnected_SendsNothing()
    {
        var (contacts, _) = await SignedInContacts();
        _device.Online = false;

        var status = await Accounts().GetAccountStatusAsync(new EmailDTO { Email = "ann@example.org" });
        var list = await contacts.ListContactsAsync();

        Assert.True(status.NotConnected && !status.Success);
        Assert.Equal("Not connected.", status.Message);
        Assert.Null(list);
        Assert.All(_server.Requests, r => Assert.Equal("/connect/token", r.Path));
    }

    [Fact]
    public async Task BackupAddressCheck_KeepsTheStatusNumber()
    {
        Route("/api/v2/backup/validateemail", 200, "{\"emailAddressStatus\":2}");

        var response = await new UserBackupService(new HttpClientIdentity(new HttpClient(), _device)).ValidateEmailAddressAsync(new V2.BackUpDTO { BackUpEmail = "bob@example.org" });

        Assert.True(response.Success);
        Assert.Equal(EmailAddressStatusType.VALID, response.Item.EmailAddressStatus);
    }

    [Fact]
    public async Task ContactCalls_GoAsTheSignedInUser_AndA401RefreshesTheTokens()
    {
        Route("/api/v3/contact/share", 401, "");
        var (contacts, account) = await SignedInContacts();
        Assert.Equal("user-42", account.UserID);
        Assert.Equal("ann@example.org", account.UserName);
        var signedInToken = account.AccessToken;

        var share = await contacts.ShareWithContactsAsync(new V3.SharingItemDTO { ItemId = "n1", ListOfContactId = new() { "c1" }, TableType = V3.TableTypeDef.Card });

        Assert.True(share.NotAuthorized);
        Assert.Equal("Bearer " + signedInToken, _server.RequestsTo("/api/v3/contact/share")[0].Authorization);
        Assert.Equal("r2", account.RefreshToken);
        Assert.False(account.IsDisconnected);

        // The server now refuses the refresh token: the user is signed out.
        await account.TryAuthentificateOrDisconnect();
        Assert.True(account.IsDisconnected);
    }
}
