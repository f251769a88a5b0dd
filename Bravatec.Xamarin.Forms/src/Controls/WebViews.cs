using System;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A web view drawn by the platform's modern web engine.</summary>
    public class CustomWKWebView : WebView
    {
    }

    /// <summary>
    /// A web view for HTML content. With OpenLinksInNewTab a link followed from the HTML opens in
    /// the browser instead; DisableGestures tells the platform not to zoom or pan it.
    /// </summary>
    public class MyWebView : WebView
    {
        public bool DisableGestures { get; set; }
        public bool OpenLinksInNewTab { get; set; }

        public MyWebView()
        {
            Navigating += (sender, e) =>
            {
                if (OpenLinksInNewTab && Source is HtmlWebViewSource && e.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    e.Cancel = true;
                    Device.OpenUri(new Uri(e.Url));
                }
            };
        }
    }
}

namespace Bravatec.Xamarin.Forms.AppLanding.Models.Experience
{
    /// <summary>The account site's sign-in page: Uri is its address, Options the brand showing it.</summary>
    public class MyWebViewAcc : WebView
    {
        public string Uri { get; set; }
        public Options Options { get; set; }
    }
}

namespace Bravatec.Xamarin.Forms.Controls
{
    /// <summary>A web view that may use the camera and microphone, for video calls.</summary>
    public class VideoCallWebView : WebView
    {
    }
}
