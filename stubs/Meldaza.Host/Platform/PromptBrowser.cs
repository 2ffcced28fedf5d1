// Stand-in for the Android head's ChromeCustomTabsBrowser (the IdentityModel.OidcClient IBrowser
// for Google and Facebook sign-in): the sign-in page is the server stand-in's. The person types
// the e-mail to sign in with at the prompt (an empty line cancels); the browser fills the page's
// form with it and follows the redirects until the app's callback address (EndUrl) comes back.
using System.Net;
using System.Text.RegularExpressions;
using IdentityModel.OidcClient.Browser;

namespace Meldaza.Host.Platform
{
    public class PromptBrowser : IBrowser
    {
        private readonly Func<string, Task<string>> _prompt;
        private CancellationTokenSource _open;

        public PromptBrowser(Func<string, Task<string>> prompt) => _prompt = prompt;

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            _open = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            try
            {
                var email = await _prompt($"[browser] sign-in page {options.StartUrl}\n[browser] e-mail to sign in with (empty: cancel):").WaitAsync(_open.Token);
                if (string.IsNullOrWhiteSpace(email)) return new BrowserResult { ResultType = BrowserResultType.UserCancel };
                using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
                var url = new Uri(options.StartUrl);
                var answer = await http.GetAsync(url, _open.Token);
                // The page's form: its hidden fields and the e-mail, posted to its action.
                var page = await answer.Content.ReadAsStringAsync(_open.Token);
                var form = Regex.Match(page, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (answer.StatusCode == HttpStatusCode.OK && form.Success)
                {
                    var fields = Regex.Matches(page, "<input[^>]*name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase)
                        .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                    fields["email"] = email.Trim();
                    url = new Uri(url, WebUtility.HtmlDecode(form.Groups[1].Value));
                    answer = await http.PostAsync(url, new FormUrlEncodedContent(fields), _open.Token);
                }
                for (int hops = 0; hops < 10 && answer.Headers.Location != null; hops++)
                {
                    url = new Uri(url, answer.Headers.Location);
                    if (url.OriginalString.StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase) || url.ToString().StartsWith(options.EndUrl, StringComparison.OrdinalIgnoreCase))
                        return new BrowserResult { ResultType = BrowserResultType.Success, Response = url.OriginalString };
                    answer = await http.GetAsync(url, _open.Token);
                }
                return new BrowserResult { ResultType = BrowserResultType.HttpError, Error = $"{(int)answer.StatusCode} at {url}" };
            }
            catch (OperationCanceledException)
            {
                return new BrowserResult { ResultType = BrowserResultType.UserCancel };
            }
            catch (HttpRequestException e)
            {
                return new BrowserResult { ResultType = BrowserResultType.HttpError, Error = e.Message };
            }
        }

        /// <summary>What the activity's resume does: a sign-in left open is cancelled.</summary>
        public void TryCancel() => _open?.Cancel();
    }
}
