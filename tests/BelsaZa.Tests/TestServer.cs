using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using BelsaZa.Server;
using Microsoft.Extensions.DependencyInjection;
using RenriTec;
using RenriTec.Controllers;
using RenriTec.ServerInterface;
using Xamarin.Auth;

namespace BelsaZa.Tests
{
    /// <summary>
    /// stubs/Server, started in-process once for the whole test assembly on a free 127.0.0.1 port; the app is
    /// pointed at it (BELSAZA_SERVER) and at a temporary data folder before anything reads StaticConfiguration.
    /// </summary>
    public static class TestServer
    {
        public static string BaseUrl { get; private set; }

        /// <summary>The server's data (its seed: app version, activities), for tests that change what it answers.</summary>
        public static ServerData Data { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            Android.DataFolder.Path = Path.Combine(Path.GetTempPath(), "belsaza-tests-" + Guid.NewGuid().ToString("N"));
            // JWT_SECRET is a const, so reading it here does not yet initialize StaticConfiguration.
            var server = ServerProgram.Create("http://127.0.0.1:0", StaticConfiguration.JWT_SECRET);
            server.StartAsync().GetAwaiter().GetResult();
            BaseUrl = server.Urls.First();
            Data = server.Services.GetRequiredService<ServerData>();
            Environment.SetEnvironmentVariable("BELSAZA_SERVER", BaseUrl);
        }

        /// <summary>Runs a store call and waits for its callback, or for the error it raises.</summary>
        public static Task<T> Answer<T>(RESTStore store, Action<Action<T>> call)
        {
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            store.OnNetworkingError += e => answer.TrySetException(e);
            call(result => answer.TrySetResult(result));
            return answer.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        /// <summary>A new app database with the tables of a first start.</summary>
        public static string NewDatabase()
        {
            string path = Path.Combine(Android.DataFolder.Path, Guid.NewGuid().ToString("N") + ".db");
            Directory.CreateDirectory(Android.DataFolder.Path);
            new InitializationController(path).InitializeDatabaseOnFirstStart();
            return path;
        }

        /// <summary>
        /// The browser's part of the sign-in: loads the authorize URL, posts the form's fields, takes the code
        /// from the redirect, exchanges it at the token URL and signs in with an Account of the answer.
        /// </summary>
        public static async Task<Account> SignInAsync(AuthenticationController auth, OAuth2Authenticator oAuth, Dictionary<string, string> fields)
        {
            Uri page = await oAuth.GetInitialUrlAsync();
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            string action = Regex.Match(await http.GetStringAsync(page), "action=\"([^\"]*)\"").Groups[1].Value;
            var answer = await http.PostAsync(new Uri(page, HttpUtility.HtmlDecode(action)), new FormUrlEncodedContent(fields));
            var sent = HttpUtility.ParseQueryString(page.Query);
            var back = HttpUtility.ParseQueryString(answer.Headers.Location?.Query ?? "");
            if (back["state"] != sent["state"]) throw new InvalidOperationException("Sign-in refused: " + answer.StatusCode);
            var token = await oAuth.RequestAccessTokenAsync(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" }, { "code", back["code"] }, { "redirect_uri", sent["redirect_uri"] }, { "client_id", oAuth.ClientId }
            });
            var account = new Account(fields["email"], token);
            await auth.SignIn(account);
            return account;
        }
    }
}
