using System;
using System.Globalization;
using System.Net;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Plays a video in an HTML5 player inside a web view. The page reports the playing position
    /// by navigating to mediaview://time?current=..&amp;duration=.., which raises TimeChanged.
    /// </summary>
    public class MediaView : ContentView
    {
        readonly WebView wv_Player = new WebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
        string url;
        bool autoPlay;
        string message;

        public event EventHandler<TimeChangedArgs> TimeChanged;

        public MediaView()
        {
            Content = wv_Player;
            wv_Player.Navigating += (sender, e) =>
            {
                // Any other navigation goes ahead unchanged.
                if (!e.Url.StartsWith("mediaview://time", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // Cancelling keeps the player page loaded instead of following the custom scheme.
                e.Cancel = true;
                var query = new Uri(e.Url).Query.TrimStart('?').Split('&');
                var args = new TimeChangedArgs();
                foreach (var pair in query)
                {
                    var kv = pair.Split('=');
                    // A pair without exactly one '=', or with a value that does not parse, is
                    // skipped, and that field keeps its default. The invariant culture reads the
                    // dot decimal that the page writes.
                    if (kv.Length == 2 && double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                    {
                        if (kv[0] == "current") args.CurrentTime = value;
                        if (kv[0] == "duration") args.Duration = value;
                    }
                }
                // the player's handlers take an Android duration in milliseconds
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Only Duration is scaled, so 60 becomes 60000 while CurrentTime stays in
                    // seconds.
                    args.Duration *= 1000;
                }
                TimeChanged?.Invoke(this, args);
            };
        }

        public string Url
        {
            get => url;
            // Each of the three setters rebuilds the page, so setting all three loads it three
            // times.
            set { url = value; Load(); }
        }

        public bool AutoPlay
        {
            get => autoPlay;
            set { autoPlay = value; Load(); }
        }

        public string Message
        {
            get => message;
            set { message = value; Load(); }
        }

        void Load()
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                // The message is HTML-encoded, and a null message gives an empty page.
                wv_Player.Source = new HtmlWebViewSource { Html = "<html><body>" + WebUtility.HtmlEncode(message ?? "") + "</body></html>" };
                return;
            }

            // The url is HTML-encoded into src. While the player does not yet know the duration,
            // it is NaN, which is falsy, so the page sends 0.
            wv_Player.Source = new HtmlWebViewSource
            {
                Html = "<html><body style=\"margin:0;background:#000\">"
                     + "<video src=\"" + WebUtility.HtmlEncode(url) + "\" style=\"width:100%;height:100%\" controls playsinline" + (autoPlay ? " autoplay" : "")
                     + " ontimeupdate=\"location.href='mediaview://time?current='+this.currentTime+'&duration='+(this.duration||0)\"></video>"
                     + "</body></html>"
            };
        }
    }
}
