// Stand-in for the app's back end, which cannot be had: the identity server (token endpoint,
// OpenID Connect sign-in through Google or Facebook, here a page asking for the e-mail), the
// account API (v1) and the backup e-mail API (v2), called with the app's token, the contact API
// (v3), called with the user's, and the IP-to-country lookup.
using System.Net;
using System.Text.Json.Nodes;
using static Meldaza.Server.Answer;

namespace Meldaza.Server
{
    public record EmailDTO(string Email);
    public record NewAccountDTO(string Email, string Password, bool CguValidated, string Locale, bool OptInEmailApp, bool OptInEmailProduct);
    public record NewCodeDTO(string Email, int CodeType);
    public record CodeDTO(string Email, string Code, int CodeType);
    public record NewPasswordDTO(string Email, string Password);
    public record NewRGDPDTO(string Email, bool CguValidated, bool OptInEmailApp, bool OptInEmailProduct);
    public record BackUpDTO(string BackUpEmail);
    public record BackUpCodeDTO(string PrimaryEmail, string BackUpEmail, string Code);
    public record NewBackUpDTO(string PrimaryEmail, string BackupEmail, string Password);
    public record ExchangeEmailDTO(string PrimaryEmail, string BackupEmail);
    public record NewPseudoDTO(string PseudoName);
    public record RequestContactDTO(string ContactID);
    public record ContactTokenDTO(string ContactToken);
    public record ContactDTO(string ContactID, string PseudoName);
    public record SharingItemDTO(string ItemId, List<string> ListOfContactId, int TableType, string ZipId);

    public static class IdentityRoutes
    {
        // AccountStatusType
        private const int Created = 1, Activated = 2, PasswordRecoverActivated = 3;
        private static readonly string[] CodeKinds = { "Activation", "PasswordRecovery", "DeleteAccount" };

        public static void Map(WebApplication app, Store store, Blobs blobs, IConfiguration settings)
        {
            var clientId = settings["ClientId"];
            var redirectUri = settings["RedirectUri"];
            var lifetime = int.Parse(settings["TokenLifetimeSeconds"]);
            var cooldown = TimeSpan.FromSeconds(int.Parse(settings["CodeCooldownSeconds"]));
            var codeLifetime = TimeSpan.FromMinutes(int.Parse(settings["CodeLifetimeMinutes"]));
            var cguVersion = int.Parse(settings["CguVersion"]);

            string Issuer(HttpRequest request) => request.Scheme + "://" + request.Host;

            // The token answer; a user's tokens carry "sub" and a refresh token.
            IResult Issue(State state, HttpRequest request, Account account, string nonce = null)
            {
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                var claims = new JsonObject { ["iss"] = Issuer(request), ["client_id"] = clientId, ["iat"] = now, ["exp"] = now + lifetime, ["jti"] = Guid.NewGuid().ToString("N") };
                var answer = new JsonObject { ["token_type"] = "Bearer", ["expires_in"] = lifetime };
                if (account == null)
                {
                    claims["scope"] = "secureapi";
                }
                else
                {
                    claims["sub"] = account.Id;
                    claims["email"] = account.Email;
                    claims["scope"] = "secureapi offline_access";
                    var refresh = Tokens.Random();
                    state.RefreshTokens[refresh] = new Grant { AccountId = account.Id, Expires = DateTimeOffset.UtcNow.AddDays(30) };
                    answer["refresh_token"] = refresh;
                    if (nonce != null)
                        answer["id_token"] = Tokens.Unsigned(new JsonObject { ["iss"] = Issuer(request), ["aud"] = clientId, ["sub"] = account.Id, ["email"] = account.Email, ["nonce"] = nonce, ["iat"] = now, ["exp"] = now + lifetime });
                }
                answer["access_token"] = Tokens.Sign(state.SigningKey, claims);
                return Results.Json(answer);
            }

            IResult OAuthError(string error, string description) => Results.Json(new { error, error_description = description }, statusCode: 400);

            app.MapPost("/connect/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (form["client_id"] != clientId)
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                return store.Run(state =>
                {
                    switch (form["grant_type"].ToString())
                    {
                        case "client_credentials":
                            return Issue(state, request, null);
                        case "password":
                            var account = store.FindByEmail(form["username"]);
                            if (account == null || !Store.CheckPassword(account.PasswordHash, form["password"]))
                                return OAuthError("invalid_grant", "Wrong e-mail or password");
                            if (account.Status != Activated && account.Status != PasswordRecoverActivated)
                                return OAuthError("invalid_grant", "Wrong Account status");
                            return Issue(state, request, account);
                        case "refresh_token":
                            if (!state.RefreshTokens.Remove(form["refresh_token"].ToString(), out var grant) || grant.Expires < DateTimeOffset.UtcNow || User(state, grant.AccountId) == null)
                                return OAuthError("invalid_grant", "Refresh token not valid");
                            return Issue(state, request, User(state, grant.AccountId));
                        case "authorization_code":
                            if (!state.AuthorizationCodes.Remove(form["code"].ToString(), out var code) || code.Expires < DateTimeOffset.UtcNow
                                || code.RedirectUri != form["redirect_uri"] || code.Challenge != Tokens.Challenge(form["code_verifier"]) || User(state, code.AccountId) == null)
                                return OAuthError("invalid_grant", "Code not valid");
                            return Issue(state, request, User(state, code.AccountId), code.Nonce ?? "");
                        default:
                            return OAuthError("unsupported_grant_type", "");
                    }
                });
            }).DisableAntiforgery();

            // This document has no jwks_uri, which OpenID Connect Discovery requires of a
            // provider's configuration.
            app.MapGet("/.well-known/openid-configuration", (HttpRequest request) => Results.Json(new JsonObject
            {
                ["issuer"] = Issuer(request),
                ["authorization_endpoint"] = Issuer(request) + "/connect/authorize",
                ["token_endpoint"] = Issuer(request) + "/connect/token",
                ["response_types_supported"] = new JsonArray("code"),
                ["grant_types_supported"] = new JsonArray("authorization_code", "client_credentials", "password", "refresh_token"),
                ["code_challenge_methods_supported"] = new JsonArray("S256"),
                ["scopes_supported"] = new JsonArray("openid", "secureapi", "offline_access"),
                ["id_token_signing_alg_values_supported"] = new JsonArray("none"),
                ["subject_types_supported"] = new JsonArray("public"),
            }));

            // The sign-in service of Google or Facebook (acr_values=idp:NAME): a page that asks
            // which e-mail signs in; its form carries the request on.
            app.MapGet("/connect/authorize", (HttpRequest request) =>
            {
                var query = request.Query;
                var idp = query["acr_values"].ToString().Replace("idp:", "");
                if (query["client_id"] != clientId || query["redirect_uri"] != redirectUri || query["response_type"] != "code" || (idp != "Google" && idp != "Facebook"))
                    return Results.BadRequest("invalid_request");
                var fields = string.Concat(new[] { "state", "nonce", "code_challenge", "redirect_uri", "acr_values", "ui_locales" }
                    .Select(name => $"<input type=\"hidden\" name=\"{name}\" value=\"{WebUtility.HtmlEncode(query[name])}\">"));
                return Results.Content($"<html><body><h1>Sign in with {idp}</h1><form method=\"post\" action=\"/connect/authorize/external\">{fields}"
                    + "<input type=\"email\" name=\"email\" value=\"\"><button type=\"submit\">Sign in</button></form></body></html>", "text/html");
            });

            // The provider has vouched for the e-mail: its account (made on the first sign-in,
            // active, without consent yet) gets a code for the app's redirect.
            app.MapPost("/connect/authorize/external", async (HttpRequest request) =>
            {
                // Any e-mail posted to this form signs in. A Google or Facebook sign-in only
                // vouches for an address the user has signed in with there.
                var form = await request.ReadFormAsync();
                var provider = form["acr_values"].ToString().Replace("idp:", "").ToUpperInvariant();
                string email = form["email"].ToString().Trim();
                if (!Store.IsEmail(email) || (provider != "GOOGLE" && provider != "FACEBOOK") || form["redirect_uri"] != redirectUri)
                    return Results.BadRequest("invalid_request");
                var code = store.Run(state =>
                {
                    var account = store.FindByEmail(email);
                    if (account == null)
                        state.Accounts[(account = new Account { Id = Guid.NewGuid().ToString("N"), Email = email.ToLowerInvariant(), Status = Activated, Locale = form["ui_locales"] }).Id] = account;
                    if (!account.Providers.Contains(provider))
                        account.Providers.Add(provider);
                    var value = Tokens.Random();
                    state.AuthorizationCodes[value] = new Grant { AccountId = account.Id, Expires = DateTimeOffset.UtcNow.AddMinutes(5), Challenge = form["code_challenge"], RedirectUri = redirectUri, Nonce = form["nonce"] };
                    return value;
                });
                return Results.Redirect($"{redirectUri}?code={Uri.EscapeDataString(code)}&state={Uri.EscapeDataString(form["state"])}");
            }).DisableAntiforgery();

            // The country of the caller's address; none for a private or loopback address.
            app.MapGet("/check", (HttpContext context) =>
            {
                // In this stub the country is always null, whatever the address. An IP-to-country
                // lookup gives a country for a public address.
                var ip = context.Connection.RemoteIpAddress;
                return Results.Json(new { ip = ip?.ToString(), country_code = (string)null });
            });

            MapAccount(app, store, cooldown, codeLifetime, cguVersion);
            MapBackup(app, store, cooldown, codeLifetime);
            MapContacts(app, store, blobs);
        }

        /// <summary>The code of kind when it matches and has not expired; it is then used up.</summary>
        private static bool TakeCode(Account account, string kind, string code, TimeSpan lifetime)
        {
            if (!account.Codes.TryGetValue(kind, out var issued) || issued.Value != code?.Trim() || issued.At + lifetime < DateTimeOffset.UtcNow)
                return false;
            account.Codes.Remove(kind);
            return true;
        }

        private static void MapAccount(WebApplication app, Store store, TimeSpan cooldown, TimeSpan codeLifetime, int cguVersion)
        {
            // Every account route needs a token of this server (the app's or a user's).
            var api = app.MapGroup("/api/v1/account").AddEndpointFilter(async (context, next) => Claims(context.HttpContext, store) == null ? Unauthorized() : await next(context));

            // A known account, or the refusal the clients read.
            IResult Find(string email, Func<Account, IResult> then)
            {
                var account = store.FindByEmail(email);
                if (account != null)
                    return then(account);
                return store.FindByBackup(email) != null ? Fail(403, "Backup Account not allowed") : Fail(404, "User not found");
            }

            api.MapPost("/status", (EmailDTO dto) => store.Run(state => Find(dto.Email, a => Results.Json(new { accountStatus = a.Status }))));

            api.MapPost("/create", (NewAccountDTO dto) => store.Run(state =>
            {
                if (!Store.IsEmail(dto.Email))
                    return Fail(400, "Email address not valid");
                if (store.FindByEmail(dto.Email) != null)
                    return Fail(409, "User exists");
                if (store.FindByBackup(dto.Email) != null)
                    return Fail(409, "Backup Account not allowed");
                if (!dto.CguValidated)
                    return Fail(400, "RGDP must be validated");
                if (string.IsNullOrEmpty(dto.Password))
                    return Fail(400, "Password missing");
                var account = new Account
                {
                    Id = Guid.NewGuid().ToString("N"), Email = dto.Email.Trim().ToLowerInvariant(), PasswordHash = Store.HashPassword(dto.Password), Locale = dto.Locale,
                    Status = Created, RgdpAt = DateTimeOffset.UtcNow, CguVersion = cguVersion, OptInEmailApp = dto.OptInEmailApp, OptInEmailProduct = dto.OptInEmailProduct,
                    Providers = new List<string> { "MELDAZA" },
                };
                state.Accounts[account.Id] = account;
                store.NewCode(account, "Activation", account.Email, "Meldaza: your activation code");
                return Results.Json(new { accountStatus = account.Status });
            }));

            // CodeStatusType: 1 CodeActive, 2 TimeAfterGenerationLessThanCoolDown, 3 AlreadyRecovered,
            // 4 EmailNotConfirmed, 5 AlreadyActivated.
            api.MapPost("/sendcode", (NewCodeDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (dto.CodeType < 0 || dto.CodeType > 2)
                    return Fail(400, "Wrong code type");
                var kind = CodeKinds[dto.CodeType];
                int status = kind switch
                {
                    "Activation" when a.Status != Created => 5,
                    "PasswordRecovery" when a.Status == Created => 4,
                    "PasswordRecovery" when a.Status == PasswordRecoverActivated => 3,
                    "DeleteAccount" when a.Status == Created => 4,
                    _ when a.Codes.TryGetValue(kind, out var last) && last.At + cooldown > DateTimeOffset.UtcNow => 2,
                    _ => 1,
                };
                if (status == 1)
                    store.NewCode(a, kind, a.Email, kind switch { "Activation" => "Meldaza: your activation code", "PasswordRecovery" => "Meldaza: your password recovery code", _ => "Meldaza: your account deletion code" });
                return Results.Json(new { codeStatus = status });
            })));

            api.MapPost("/activation", (CodeDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (a.Status != Created)
                    return Fail(400, "Wrong Account status");
                var done = TakeCode(a, "Activation", dto.Code, codeLifetime);
                if (done)
                    a.Status = Activated;
                return Results.Json(new { activationStatus = done ? 1 : 0 });
            })));

            api.MapPost("/passwordrecover", (CodeDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (a.Status == Created)
                    return Fail(400, "Wrong Account status");
                var done = TakeCode(a, "PasswordRecovery", dto.Code, codeLifetime);
                if (done)
                    a.Status = PasswordRecoverActivated;
                return Results.Json(new { passwordRecoverStatus = done ? 1 : 0 });
            })));

            api.MapPost("/changepassword", (NewPasswordDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (a.Status != PasswordRecoverActivated)
                    return Fail(400, "Wrong Account status");
                if (string.IsNullOrEmpty(dto.Password))
                    return Fail(400, "Password missing");
                a.PasswordHash = Store.HashPassword(dto.Password);
                a.Status = Activated;
                if (!a.Providers.Contains("MELDAZA"))
                    a.Providers.Add("MELDAZA");
                return Results.Json(new { passwordChangeStatus = 1 });
            })));

            api.MapPost("/deleterecover", (CodeDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (a.Status == Created)
                    return Fail(400, "Wrong Account status");
                var done = TakeCode(a, "DeleteAccount", dto.Code, codeLifetime);
                a.DeleteRecovered |= done;
                return Results.Json(new { deleteRecoverStatus = done ? 1 : 0 });
            })));

            // The account goes with its data, its tokens and its place in others' contacts.
            api.MapPost("/deletion", (EmailDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (!a.DeleteRecovered)
                    return Fail(400, "Wrong Account status");
                state.Accounts.Remove(a.Id);
                state.Tables.Remove(a.Id);
                foreach (var other in state.Accounts.Values)
                    other.Contacts.Remove(a.Id);
                foreach (var token in state.RefreshTokens.Where(p => p.Value.AccountId == a.Id).ToList())
                    state.RefreshTokens.Remove(token.Key);
                return Results.Json(new { deletionStatus = 1 });
            })));

            // EmailAddressStatusType: 1 FAILED, 2 VALID.
            api.MapPost("/validateemail", (EmailDTO dto) => Results.Json(new { emailAddressStatus = Store.IsEmail(dto.Email) ? 2 : 1 }));

            IResult Rgdp(Account a) => Results.Json(new { rgdpAt = a.RgdpAt, cguVersion = a.CguVersion, optInEmailApp = a.OptInEmailApp, optInEmailProduct = a.OptInEmailProduct });

            api.MapPost("/rgdp/status", (EmailDTO dto) => store.Run(state => Find(dto.Email, Rgdp)));

            api.MapPost("/rgdp/validate", (NewRGDPDTO dto) => store.Run(state => Find(dto.Email, a =>
            {
                if (!dto.CguValidated)
                    return Fail(400, "RGDP must be validated");
                a.RgdpAt = DateTimeOffset.UtcNow;
                a.CguVersion = cguVersion;
                a.OptInEmailApp = dto.OptInEmailApp;
                a.OptInEmailProduct = dto.OptInEmailProduct;
                return Rgdp(a);
            })));

            api.MapPost("/options", (EmailDTO dto) => store.Run(state => Find(dto.Email, a => Results.Json(new { backupEmail = a.BackupEmail, externalProviders = a.Providers }))));

            api.MapGet("/email/{userid}", (string userid) => store.Run(state => User(state, userid) is Account a ? Results.Json(new { email = a.Email }) : Fail(404, "User not found")));
        }

        private static void MapBackup(WebApplication app, Store store, TimeSpan cooldown, TimeSpan codeLifetime)
        {
            var api = app.MapGroup("/api/v2/backup").AddEndpointFilter(async (context, next) => Claims(context.HttpContext, store) == null ? Unauthorized() : await next(context));

            // The account whose backup is email, and that it is the one named.
            IResult Backup(string primary, string email, Func<Account, IResult> then)
            {
                var account = primary == null ? store.FindByBackup(email) : store.FindByEmail(primary);
                if (account == null)
                    return primary == null ? Fail(404, "BackUp not found") : Fail(404, "User not found");
                if (!string.Equals(account.BackupEmail, email?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return Fail(404, "BackUp not found");
                return then(account);
            }

            api.MapPost("/create", (NewBackUpDTO dto) => store.Run(state =>
            {
                var account = store.FindByEmail(dto.PrimaryEmail);
                if (account == null)
                    return Fail(404, "User not found");
                if (!Store.IsEmail(dto.BackupEmail))
                    return Fail(400, "Email address not valid");
                if (store.FindByEmail(dto.BackupEmail) != null)
                    return Fail(409, "User exists");
                if (store.FindByBackup(dto.BackupEmail) != null)
                    return Fail(409, "BackUp exists");
                if (account.BackupEmail != null)
                    return Fail(409, "User backup found");
                if (string.IsNullOrEmpty(dto.Password))
                    return Fail(400, "Password missing");
                account.BackupEmail = dto.BackupEmail.Trim().ToLowerInvariant();
                account.BackupPasswordHash = Store.HashPassword(dto.Password);
                account.BackupActivated = false;
                store.NewCode(account, "BackUp", account.BackupEmail, "Meldaza: your backup e-mail activation code");
                return Results.Json(new { creationStatus = 1 });
            }));

            // BackUpStatusType: 0 none, 1 not activated, 2 activated.
            api.MapPost("/status", (BackUpDTO dto) => store.Run(state =>
            {
                var account = store.FindByBackup(dto.BackUpEmail);
                return Results.Json(new { backUpStatus = account == null ? 0 : account.BackupActivated ? 2 : 1 });
            }));

            // BackUpCodeStatusType: 2 CodeActive, 3 CodeIsNotExpired.
            api.MapPost("/sendcode", (BackUpDTO dto) => store.Run(state => Backup(null, dto.BackUpEmail, a =>
            {
                if (a.BackupActivated)
                    return Fail(400, "Wrong BackUp status");
                if (a.Codes.TryGetValue("BackUp", out var last) && last.At + cooldown > DateTimeOffset.UtcNow)
                    return Results.Json(new { codeStatus = 3 });
                store.NewCode(a, "BackUp", a.BackupEmail, "Meldaza: your backup e-mail activation code");
                return Results.Json(new { codeStatus = 2 });
            })));

            api.MapPost("/activation", (BackUpCodeDTO dto) => store.Run(state => Backup(dto.PrimaryEmail, dto.BackUpEmail, a =>
            {
                if (a.BackupActivated)
                    return Fail(400, "Wrong BackUp status");
                a.BackupActivated = TakeCode(a, "BackUp", dto.Code, codeLifetime);
                return Results.Json(new { activationStatus = a.BackupActivated ? 1 : 0 });
            })));

            // The backup becomes the account's e-mail (with the password given for it), and the
            // old e-mail its backup.
            api.MapPost("/exchange", (ExchangeEmailDTO dto) => store.Run(state => Backup(dto.PrimaryEmail, dto.BackupEmail, a =>
            {
                if (!a.BackupActivated)
                    return Fail(400, "Wrong BackUp status");
                (a.Email, a.BackupEmail) = (a.BackupEmail, a.Email);
                (a.PasswordHash, a.BackupPasswordHash) = (a.BackupPasswordHash ?? a.PasswordHash, a.PasswordHash);
                return Results.Json(new { exchangeBackUpStatus = 1 });
            })));

            api.MapPost("/deletion", (BackUpDTO dto) => store.Run(state => Backup(null, dto.BackUpEmail, a =>
            {
                a.BackupEmail = null;
                a.BackupPasswordHash = null;
                a.BackupActivated = false;
                a.Codes.Remove("BackUp");
                return Results.Json(new { deletionStatus = 1 });
            })));

            api.MapPost("/validateemail", (BackUpDTO dto) => Results.Json(new { emailAddressStatus = Store.IsEmail(dto.BackUpEmail) ? 2 : 1 }));
        }

        private static void MapContacts(WebApplication app, Store store, Blobs blobs)
        {
            var api = app.MapGroup("/api/v3/contact");

            // Runs f for the signed-in user, whose pseudonym is required when pseudo is set.
            IResult AsUser(HttpContext context, bool pseudo, Func<State, Account, IResult> f)
            {
                var userId = UserId(context, store);
                return store.Run(state =>
                {
                    var user = User(state, userId);
                    if (user == null)
                        return Unauthorized();
                    if (pseudo && string.IsNullOrEmpty(user.PseudoName))
                        return Fail(404, "Pseudo not found");
                    return f(state, user);
                });
            }

            object Contact(int status, string id, string name) => new { contactStatus = status, contactID = id, pseudoName = name };

            api.MapGet("/list", (HttpContext context) => AsUser(context, false, (state, user) =>
                Results.Json(user.Contacts.Select(p => new { contactID = p.Key, pseudoName = p.Value }))));

            api.MapGet("/pseudo", (HttpContext context) => AsUser(context, true, (state, user) => Results.Json(new { pseudoName = user.PseudoName })));

            api.MapPost("/pseudo", (HttpContext context, NewPseudoDTO dto) => AsUser(context, false, (state, user) =>
            {
                if (string.IsNullOrWhiteSpace(dto.PseudoName))
                    return Fail(400, "Pseudo not found");
                user.PseudoName = dto.PseudoName.Trim();
                return Results.Json(new { pseudoName = user.PseudoName });
            }));

            // PseudoTokenStatusType: 0 Created, 1 Updated.
            api.MapGet("/pseudotoken", (HttpContext context) => AsUser(context, true, (state, user) =>
            {
                var created = user.ContactToken == null;
                user.ContactToken ??= Guid.NewGuid().ToString("N");
                return Results.Json(new { pseudoTokenStatus = created ? 0 : 1, contactToken = user.ContactToken });
            }));

            // ContactStatusType: 1 Found, 2 Added, 3 Updated, 4 Deleted, 5 TokenNotFound.
            api.MapPost("/get", (HttpContext context, RequestContactDTO dto) => AsUser(context, false, (state, user) =>
                dto.ContactID != null && user.Contacts.TryGetValue(dto.ContactID, out var name) ? Results.Json(Contact(1, dto.ContactID, name)) : Fail(404, "Contact not found")));

            // The invitation's token names the inviting user: each becomes the other's contact, and
            // the inviting user is told by a notification.
            api.MapPost("/add", (HttpContext context, ContactTokenDTO dto) => AsUser(context, true, (state, user) =>
            {
                var other = state.Accounts.Values.FirstOrDefault(a => a.ContactToken != null && a.ContactToken == dto.ContactToken);
                if (other == null || other.Id == user.Id)
                    return Results.Json(new { contactStatus = 5 });
                var known = user.Contacts.ContainsKey(other.Id);
                user.Contacts[other.Id] = other.PseudoName;
                if (!other.Contacts.ContainsKey(user.Id))
                {
                    other.Contacts[user.Id] = user.PseudoName;
                    store.AddRow(other.Id, "Notification", new JsonObject { ["isSharingDocument"] = false, ["isNewContact"] = true, ["contactId"] = user.Id, ["pseudoName"] = user.PseudoName });
                }
                return Results.Json(Contact(known ? 1 : 2, other.Id, other.PseudoName));
            }));

            api.MapPost("/update", (HttpContext context, ContactDTO dto) => AsUser(context, false, (state, user) =>
            {
                if (dto.ContactID == null || !user.Contacts.ContainsKey(dto.ContactID))
                    return Fail(404, "Contact not found");
                user.Contacts[dto.ContactID] = dto.PseudoName;
                return Results.Json(Contact(3, dto.ContactID, dto.PseudoName));
            }));

            api.MapPost("/delete", (HttpContext context, RequestContactDTO dto) => AsUser(context, false, (state, user) =>
            {
                if (dto.ContactID == null || !user.Contacts.Remove(dto.ContactID, out var name))
                    return Fail(404, "Contact not found");
                User(state, dto.ContactID)?.Contacts.Remove(user.Id);
                return Results.Json(Contact(4, dto.ContactID, name));
            }));

            // The zip (zip{ZipId}.zip and its .json, in the sender's sharing container) goes to
            // each contact named as a shared document with a notification, which their sync brings;
            // a top-level one (no parent), as the shared-with-me folder lists them.
            api.MapPost("/share", async (HttpContext context, SharingItemDTO dto) =>
            {
                var userId = UserId(context, store);
                if (userId == null || string.IsNullOrEmpty(dto.ZipId))
                    return userId == null ? Unauthorized() : Fail(400, "Id incorrect");
                var json = await blobs.ReadTextAsync("zip-" + userId, "zip" + dto.ZipId + ".json");
                if (json == null)
                    return Fail(404, "Zip not found");
                return AsUser(context, true, (state, user) =>
                {
                    // sync_shared's TableTypeDef: Note 12 -> NoteZip 62, Card 22 -> CardZip 72,
                    // FlashCard 32 -> FlashCardZip 82, FlashCardFolder 33 -> FlashCardFolderZip 83.
                    var zipType = dto.TableType == 33 ? 83 : dto.TableType + 50;
                    var share = state.Shares.TryGetValue(dto.ZipId, out var known) ? known : state.Shares[dto.ZipId] = new Share { FromId = user.Id };
                    int count = 0;
                    foreach (var id in (dto.ListOfContactId ?? new List<string>()).Distinct().Where(user.Contacts.ContainsKey).Where(id => User(state, id) != null))
                    {
                        var document = store.AddRow(id, "SharingDocument", new JsonObject
                        {
                            ["jsonItem"] = "[" + json + "]", ["hashItem"] = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(json))),
                            ["tableType"] = zipType, ["blobImageId"] = dto.ZipId, ["contactId"] = user.Id,
                        });
                        store.AddRow(id, "Notification", new JsonObject
                        {
                            ["isSharingDocument"] = true, ["isNewContact"] = false, ["tableType"] = zipType, ["contactId"] = user.Id, ["pseudoName"] = user.PseudoName, ["sharingDocumentId"] = (string)document.Item["id"],
                        });
                        share.ToIds.Add(id);
                        count++;
                    }
                    return Results.Json(new { nbOfSharingContact = count });
                });
            });

            // A read URL of each contact's picture, "blobnull" for one that has none.
            api.MapGet("/picturetokens", async (HttpContext context) =>
            {
                var userId = UserId(context, store);
                var contacts = store.Run(state => User(state, userId)?.Contacts.Keys.ToList());
                if (contacts == null)
                    return Unauthorized();
                var answer = new List<object>();
                foreach (var id in contacts)
                    answer.Add(new { contactID = id, urlToken = await blobs.ExistsAsync("pic-" + id, "picture.jpg") ? blobs.BlobUrl("pic-" + id, "picture.jpg", "r") : "blobnull" });
                return Results.Json(answer);
            });
        }
    }
}
