using System;

namespace http_shared.Services
{
    /// <summary>
    /// Where the http_shared clients send their requests: this is the contract the server stand-in
    /// serves. When the environment variable MELDAZA_SERVER_URL is set, Resolve puts that address in
    /// place of the host the code names and keeps the path; unset, the code's hosts stand.
    /// </summary>
    public static class ServerRoutes
    {
        public const string ServerUrlVariable = "MELDAZA_SERVER_URL";

        /// <summary>
        /// The identity server: the token endpoint and the browser sign-in (OpenID Connect
        /// discovery at /.well-known/openid-configuration; its issuer is this address).
        /// </summary>
        public const string LoginHost = "https://login-mservice.example";

        /// <summary>
        /// POST, form-encoded, client_id=ClientId, and one of:
        /// grant_type=client_credentials, scope=ApiScope (the app token);
        /// grant_type=password, username, password, scope=UserScope;
        /// grant_type=refresh_token, refresh_token.
        /// Answers {access_token, refresh_token, expires_in, token_type}, or 400 {error}. The access
        /// token is a JWT whose payload holds "sub" (the user id) and "exp".
        /// </summary>
        public const string TokenRoute = "/connect/token";

        public const string ClientId = "meldaza.mobile";
        public const string ApiScope = "secureapi";
        public const string UserScope = "secureapi offline_access";

        /// <summary>
        /// Browser sign-in, authorization code with PKCE (S256): discovery gives issuer (= LoginHost),
        /// authorization_endpoint and token_endpoint on that host; the browser opens the authorize
        /// endpoint with client_id, scope "openid " + UserScope, redirect_uri, state,
        /// code_challenge, acr_values=idp:Google or idp:Facebook, ui_locales, and comes back to
        /// RedirectUri?code=...&amp;state=...; the token endpoint then takes
        /// grant_type=authorization_code, code, code_verifier, redirect_uri, client_id and answers as
        /// below plus an id_token (a JWT with iss, aud=ClientId, sub, exp; its signature is not
        /// checked).
        /// </summary>
        public const string RedirectUri = "meldazalink://oauth2redirect";

        /// <summary>
        /// GET, answers {"country_code": "DE", ...}.
        /// </summary>
        public const string IPStackUrl = "https://api.ipstack.com/check";

        /// <summary>
        /// The url to call for one the code names: with MELDAZA_SERVER_URL=http://127.0.0.1:5080,
        /// "https://login-mservice.example/connect/token" gives "http://127.0.0.1:5080/connect/token".
        /// </summary>
        public static string Resolve(string url)
        {
            var server = Environment.GetEnvironmentVariable(ServerUrlVariable);
            if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(url))
                return url;

            var host = new Uri(url).GetLeftPart(UriPartial.Authority);
            return server.TrimEnd('/') + url.Substring(host.Length);
        }
    }
}
