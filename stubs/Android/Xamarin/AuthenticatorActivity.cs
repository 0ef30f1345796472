// Stand-in for Xamarin.Auth's sign-in screen (the browser GetUI opens): it loads the authorize URL, shows
// the HTML form it gets back as text fields and a button, posts the fields back, follows the redirects to
// the redirect URI, exchanges the code at the token URL and raises Completed (or Error) on the authenticator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Xamarin.Auth
{
    [Activity(Label = "Sign in")]
    public class AuthenticatorActivity : Activity
    {
        const string AuthenticatorKey = "authenticator";
        static readonly Dictionary<string, OAuth2Authenticator> authenticators = new Dictionary<string, OAuth2Authenticator>();
        const RegexOptions Html = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
        readonly Dictionary<string, string> hiddenFields = new Dictionary<string, string>();
        readonly List<EditText> fields = new List<EditText>();
        OAuth2Authenticator authenticator;
        LinearLayout content;
        Uri formAction;

        internal static Intent For(Context context, OAuth2Authenticator authenticator)
        {
            lock (authenticators) authenticators[authenticator.RequestState] = authenticator;
            return new Intent(context, typeof(AuthenticatorActivity)).PutExtra(AuthenticatorKey, authenticator.RequestState);
        }

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            lock (authenticators) authenticator = authenticators[Intent.GetStringExtra(AuthenticatorKey)];
            SetContentView(content = new LinearLayout(this));
            try
            {
                if (await Browse(new HttpRequestMessage(HttpMethod.Get, await authenticator.GetInitialUrlAsync())) != null)
                    throw new AuthException("The server redirected before signing in.");
            }
            catch (Exception ex)
            {
                await Fail(ex);
            }
        }

        /// <summary>Sends the request and follows redirects: gives back the redirect URI's address, or shows the page's form and gives null.</summary>
        async Task<Uri> Browse(HttpRequestMessage request)
        {
            while (true)
            {
                var response = await http.SendAsync(request);
                if (response.Headers.Location == null)
                {
                    ShowForm(request.RequestUri, await response.Content.ReadAsStringAsync(), response.StatusCode);
                    return null;
                }
                var location = new Uri(request.RequestUri, response.Headers.Location);
                if (location.GetLeftPart(UriPartial.Path).TrimEnd('/') == authenticator.RedirectUrl.GetLeftPart(UriPartial.Path).TrimEnd('/'))
                    return location;
                request = new HttpRequestMessage(HttpMethod.Get, location);
            }
        }

        void ShowForm(Uri page, string html, HttpStatusCode status)
        {
            var form = Regex.Match(html, @"<form\b([^>]*)>(.*?)</form>", Html);
            if (!form.Success) throw new AuthException($"The sign-in page ({(int)status}) holds no form.");
            formAction = new Uri(page, Attribute(form.Groups[1].Value, "action") ?? page.AbsoluteUri);
            hiddenFields.Clear();
            fields.Clear();
            content.Children.Clear();
            foreach (Match text in Regex.Matches(html, @"<(h1|p)\b[^>]*>(.*?)</\1>", Html))
                content.AddView(new TextView(this) { Text = Text(text.Groups[2].Value) });
            foreach (Match input in Regex.Matches(form.Groups[2].Value, @"<input\b([^>]*)>", Html))
            {
                string name = Attribute(input.Groups[1].Value, "name"), type = Attribute(input.Groups[1].Value, "type") ?? "text";
                string value = Attribute(input.Groups[1].Value, "value") ?? "";
                if (name == null || type == "submit") continue;
                if (type == "hidden") hiddenFields[name] = value;
                else
                {
                    var field = new EditText(this) { Name = name, Text = value };
                    fields.Add(field);
                    content.AddView(field);
                }
            }
            var button = Regex.Match(form.Groups[2].Value, @"<button\b[^>]*>(.*?)</button>", Html);
            var submit = new Button(this) { Name = "submit", Text = button.Success ? Text(button.Groups[1].Value) : "Submit" };
            submit.Click += (sender, e) => Submit();
            content.AddView(submit);
        }

        /// <summary>Posts the form; a redirect to the redirect URI carries the code to exchange, the form again means the sign-in was refused.</summary>
        async void Submit()
        {
            try
            {
                var values = new Dictionary<string, string>(hiddenFields);
                foreach (var field in fields) values[field.Name] = field.Text ?? "";
                var redirect = await Browse(new HttpRequestMessage(HttpMethod.Post, formAction) { Content = new FormUrlEncodedContent(values) });
                if (redirect == null)
                {
                    await Task.Run(() => authenticator.OnError(new AuthException("The sign-in was refused.")));
                    return;
                }
                var query = redirect.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                    .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
                if (query.TryGetValue("error", out var error)) throw new AuthException(error);
                if (!query.TryGetValue("state", out var state) || state != authenticator.RequestState) throw new AuthException("Invalid OAuth state.");
                if (!query.TryGetValue("code", out var code)) throw new AuthException("The redirect carries no code.");
                var answer = await authenticator.RequestAccessTokenAsync(new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" }, { "code", code }, { "redirect_uri", authenticator.RedirectUrl.AbsoluteUri }, { "client_id", authenticator.ClientId }
                });
                Finish();
                // The app's handler waits for its own sign-in, so it runs off the main thread.
                await Task.Run(() => authenticator.OnSucceeded(new Account("", answer)));
            }
            catch (Exception ex)
            {
                await Fail(ex);
            }
        }

        async Task Fail(Exception ex)
        {
            Finish();
            await Task.Run(() => authenticator.OnError(ex));
        }

        static string Attribute(string attributes, string name)
        {
            var match = Regex.Match(attributes, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
            return match.Success ? WebUtility.HtmlDecode(match.Groups[2].Value + match.Groups[3].Value + match.Groups[4].Value) : null;
        }

        static string Text(string html) => WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
    }
}
