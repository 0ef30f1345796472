/*
 * Opens the server's tracking page in an embedded WebView with JavaScript enabled. Setting a
 * WebViewClient keeps navigation inside the view, and the request goes out with an empty
 * extra-header dictionary.
 */
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using RenriTec.Controllers;
using System.Collections.Generic;

namespace BelsaZa.Activities
{
	[Activity (Label = "TrackingWebActivity")]			
	public class TrackingWebActivity : Activity
	{
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			var authController = new AuthenticationControllerFactory ().CreateAuthenticationController (this);

			Dictionary<string, string> additionalHeaders = new Dictionary<string, string> ();

			SetContentView (Resource.Layout.web);
			WebView webview = FindViewById<WebView> (Resource.Id.webView);
			webview.SetWebViewClient (new WebViewClient());
			webview.Settings.JavaScriptEnabled = true;
            webview.LoadUrl (RenriTec.StaticConfiguration.ServerAddress("https://tracking.example"), additionalHeaders);
		}
	}
}
