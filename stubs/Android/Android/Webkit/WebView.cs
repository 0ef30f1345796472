// Stand-in for Android.Webkit: a WebView is a plain stand-in of the browser engine; it keeps the URL
// it is asked to load, so the phone's screen can show it.
using System.Collections.Generic;
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        internal string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) { }

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) => Url = url;

        public override string ToString() => "web: " + (Url ?? "(nothing loaded)") + (Settings.JavaScriptEnabled ? " (JavaScript on)" : "");
    }

    public class WebSettings : Java.Lang.Object
    {
        internal WebSettings() { }
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
    }
}
