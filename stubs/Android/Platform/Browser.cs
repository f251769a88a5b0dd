// Stand-in for Android's WebView behind the Xamarin.Forms WebViewRenderer: a small browser. Each navigation raises
// Navigating (a handler may cancel), loads the page over HTTP (hosts ending in ".example" go to the site on this
// machine, see Bravatec.Stubs.Device.ToSite; a documents viewer's address loads the document it names), follows redirects
// with a Navigating for each, and raises Navigated.
// The page is shown as its text, images, form fields and submit buttons, a PDF as its text, and a video or audio element
// (or file) as its player, which loads the file and plays it; a URL it cannot load raises Navigating only. An address
// the app opens in the phone's own browser shows its text and images under the "opened" note when it is a page of this
// machine, a PDF as its text and a picture as its image. An iframe shows the page it loads in its place.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;
using Xamarin.Forms;

namespace Bravatec.Stubs
{
    static class Browser
    {
        class Loaded
        {
            public string Url;
            public int Navigation; // a newer navigation stops the loading of an older one
            public HtmlDocument Document;
            public readonly Dictionary<HtmlNode, string> Values = new Dictionary<HtmlNode, string>();
            public readonly Dictionary<HtmlNode, bool> Checked = new Dictionary<HtmlNode, bool>();
            public readonly Dictionary<HtmlNode, string> Playing = new Dictionary<HtmlNode, string>();
        }

        internal record Node(WebView View, HtmlNode Html);

        static readonly ConditionalWeakTable<WebView, Loaded> Pages = new ConditionalWeakTable<WebView, Loaded>();
        static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

        static Browser() => HtmlNode.ElementsFlags.Remove("form");

        public static string Url(WebView view) => Pages.TryGetValue(view, out var page) && page.Url != null ? page.Url : "(loading)";

        /// <summary>Shows the page under the web view's line; the first time, loads its source and follows changes to it.</summary>
        public static bool Paint(WebView view, Screen.Painter painter, int depth)
        {
            if (!Pages.TryGetValue(view, out var page))
            {
                Pages.Add(view, new Loaded());
                view.PropertyChanged += (s, e) => { if (e.PropertyName == WebView.SourceProperty.PropertyName) Screen.Ui.Post(_ => Load(view), null); };
                Screen.Ui.Post(_ => Load(view), null);
                return true;
            }
            foreach (var node in page.Document?.DocumentNode.Descendants() ?? Enumerable.Empty<HtmlNode>())
            {
                string type = node.GetAttributeValue("type", node.Name == "button" ? "submit" : "text").ToLowerInvariant();
                if (node.NodeType == HtmlNodeType.Text && !node.Ancestors().Any(a => a.Name is "script" or "style" or "head" or "button" or "textarea" or "select"))
                {
                    string text = Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim();
                    if (text.Length > 0)
                        painter.Line(depth, "text " + Screen.Q(text), null);
                }
                else if (node.Name == "img")
                    painter.Line(depth, "image " + Screen.Q(HtmlEntity.DeEntitize(node.GetAttributeValue("src", ""))), null);
                else if (node.Name is "video" or "audio")
                    painter.Line(depth, $"{node.Name} {Screen.Q(MediaSource(node))} {(page.Playing.TryGetValue(node, out var state) ? state : "loading")}", null);
                else if (node.Name is "input" or "textarea" or "button" && type != "hidden")
                {
                    if (type is "checkbox" or "radio")
                        painter.Line(depth, $"checkbox {node.GetAttributeValue("name", "")} {(IsChecked(page, node) ? "on" : "off")}", new Node(view, node));
                    else if (type is "submit" or "image" or "button")
                        painter.Line(depth, $"submit {Screen.Q(node.Name == "button" ? node.InnerText.Trim() : Value(page, node))} (tap)", new Node(view, node));
                    else
                        painter.Line(depth, $"field {node.GetAttributeValue("name", "")} {Screen.Input(Value(page, node), node.GetAttributeValue("placeholder", ""), type == "password")}", new Node(view, node));
                }
            }
            return false;
        }

        static void Load(WebView view)
        {
            if (view.Source is UrlWebViewSource url)
                Navigate(view, url.Url, null);
            else if (view.Source is HtmlWebViewSource html)
            {
                Pages.GetOrCreateValue(view).Navigation++;
                Show(view, html.BaseUrl ?? "about:blank", html.Html);
                Play(view);
                Frames(view);
                ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, html, html.BaseUrl, WebNavigationResult.Success));
            }
        }

        public static void Type(Node field, string text) => Pages.GetOrCreateValue(field.View).Values[field.Html] = text;

        public static void Toggle(Node box)
        {
            var page = Pages.GetOrCreateValue(box.View);
            page.Checked[box.Html] = !IsChecked(page, box.Html);
        }

        /// <summary>Sends the form of the submit button, its fields url-encoded (POST) or as the query (GET).</summary>
        public static void Submit(Node button)
        {
            var page = Pages.GetOrCreateValue(button.View);
            var form = button.Html.Ancestors("form").FirstOrDefault();
            if (form == null)
                return;
            var fields = form.Descendants()
                .Where(n => n.Name is "input" or "textarea" && n.GetAttributeValue("name", "") != "")
                .Where(n => !(n.GetAttributeValue("type", "text").ToLowerInvariant() is "submit" or "image" or "button") || n == button.Html)
                .Where(n => !(n.GetAttributeValue("type", "text").ToLowerInvariant() is "checkbox" or "radio") || IsChecked(page, n))
                .Select(n => new KeyValuePair<string, string>(n.GetAttributeValue("name", ""), Value(page, n)))
                .ToList();
            if (button.Html.Name == "button" && button.Html.GetAttributeValue("name", "") != "")
                fields.Add(new KeyValuePair<string, string>(button.Html.GetAttributeValue("name", ""), button.Html.GetAttributeValue("value", "")));
            var body = new FormUrlEncodedContent(fields);
            string action = new Uri(new Uri(page.Url), HtmlEntity.DeEntitize(form.GetAttributeValue("action", ""))).AbsoluteUri;
            if (form.GetAttributeValue("method", "get").Equals("post", StringComparison.OrdinalIgnoreCase))
                Navigate(button.View, action, body);
            else
                Navigate(button.View, new UriBuilder(action) { Query = body.ReadAsStringAsync().Result }.Uri.AbsoluteUri, null);
        }

        /// <summary>Loads url into the web view as Android's does: Navigating for it and for each redirect, then Navigated.</summary>
        public static async void Navigate(WebView view, string url, HttpContent form)
        {
            var page = Pages.GetOrCreateValue(view);
            int navigation = ++page.Navigation;
            HttpResponseMessage response;
            while (true)
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)view).SendNavigating(navigating);
                if (navigating.Cancel || !Uri.TryCreate(url, UriKind.Absolute, out var uri) || !(uri.Scheme is "http" or "https") || !uri.Host.Contains('.'))
                    return;
                try
                {
                    // Cookies live in the device's CookieManager, where IClearCookies reaches them.
                    var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Device.ToSite(Viewed(url))) { Content = form };
                    var cookie = Android.Webkit.CookieManager.Instance.GetCookie(url);
                    if (cookie != null)
                        request.Headers.Add("Cookie", cookie);
                    response = await Http.SendAsync(request);
                    if (response.Headers.TryGetValues("Set-Cookie", out var set))
                        foreach (var value in set)
                            Android.Webkit.CookieManager.Instance.SetCookie(url, value);
                }
                catch (HttpRequestException e)
                {
                    Show(view, url, $"<p>Web page not available: {WebUtility.HtmlEncode(e.Message)}</p>");
                    ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Failure));
                    return;
                }
                if (navigation != page.Navigation)
                    return;
                if ((int)response.StatusCode / 100 != 3 || response.Headers.Location == null)
                    break;
                var location = response.Headers.Location;
                url = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).AbsoluteUri;
                form = null;
            }
            string html = await Page(response, url);
            if (navigation != page.Navigation)
                return;
            Show(view, url, html);
            Play(view);
            Frames(view);
            var result = response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure;
            ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
        }

        /// <summary>The phone's own browser opens an address the app hands it; a page of this machine's site shows its text.</summary>
        public static async void Open(Uri uri)
        {
            Screen.Note("opened " + uri);
            string url = uri.AbsoluteUri, site = Device.ToSite(Viewed(url));
            if (!(uri.Scheme is "http" or "https") || site == url && !uri.IsLoopback)
                return;
            try
            {
                var page = new HtmlDocument();
                page.LoadHtml(await Page((await Shown.GetAsync(site)).EnsureSuccessStatusCode(), url));
                foreach (var node in page.DocumentNode.Descendants().Where(n => !n.Ancestors().Any(a => a.Name is "script" or "style" or "head")))
                    if (node.Name == "img")
                        Screen.Note("  image " + Screen.Q(HtmlEntity.DeEntitize(node.GetAttributeValue("src", ""))));
                    else if (node.NodeType == HtmlNodeType.Text && Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ").Trim() is { Length: > 0 } text)
                        Screen.Note("  text " + Screen.Q(text));
            }
            catch (HttpRequestException e)
            {
                Screen.Note("  web page not available: " + e.Message);
            }
        }

        static readonly HttpClient Shown = new HttpClient();

        /// <summary>The page an answer from url shows: a PDF as its text, a picture as its image, a video or audio file as its player, else the page itself.</summary>
        static async Task<string> Page(HttpResponseMessage response, string url)
        {
            string type = response.Content.Headers.ContentType?.MediaType ?? "";
            return type == "application/pdf" ? PdfText(await response.Content.ReadAsByteArrayAsync())
                : type.StartsWith("image/") ? $"<img src=\"{WebUtility.HtmlEncode(url)}\">"
                : type.StartsWith("video/") || type.StartsWith("audio/") ? $"<{type.Split('/')[0]} src=\"{WebUtility.HtmlEncode(url)}\" autoplay controls></{type.Split('/')[0]}>"
                : await response.Content.ReadAsStringAsync();
        }

        /// <summary>A documents viewer on the internet (…/viewer or …/gview?url=&lt;document&gt;) shows the document its url
        /// parameter names, so that document is what is loaded; any other address is loaded itself.</summary>
        static string Viewed(string url)
        {
            var uri = new Uri(url);
            var document = Regex.Match(uri.Query, @"[?&]url=([^&]*)");
            if (uri.IsLoopback || Device.ToSite(url) != url || !(uri.AbsolutePath is "/viewer" or "/gview") || !document.Success)
                return url;
            return Uri.UnescapeDataString(document.Groups[1].Value);
        }

        static void Show(WebView view, string url, string html)
        {
            var page = Pages.GetOrCreateValue(view);
            page.Url = url;
            page.Document = new HtmlDocument();
            page.Document.LoadHtml(html ?? "");
            page.Values.Clear();
            page.Checked.Clear();
            page.Playing.Clear();
        }

        /// <summary>Loads the file of each video and audio element of the page, as its player does: one that loads as a video or audio file
        /// plays (autoplay) or waits paused; otherwise the player says why it cannot play it.</summary>
        static async void Play(WebView view)
        {
            var page = Pages.GetOrCreateValue(view);
            int navigation = page.Navigation;
            foreach (var media in page.Document.DocumentNode.Descendants().Where(n => n.Name is "video" or "audio").ToList())
            {
                string state;
                try
                {
                    var src = new Uri(new Uri(page.Url.StartsWith("http") ? page.Url : "http://localhost/"), MediaSource(media)).AbsoluteUri;
                    using var response = await Http.GetAsync(Device.ToSite(src));
                    string type = response.Content.Headers.ContentType?.MediaType ?? "";
                    long length = (await response.Content.ReadAsByteArrayAsync()).Length;
                    state = !response.IsSuccessStatusCode ? $"cannot play: {(int)response.StatusCode} {response.ReasonPhrase}"
                        : !(type.StartsWith("video/") || type.StartsWith("audio/")) ? $"cannot play: not a media file ({type})"
                        : $"{(media.Attributes.Contains("autoplay") ? "playing" : "paused")} ({type}, {length} bytes)";
                }
                catch (Exception e) when (e is HttpRequestException or UriFormatException)
                {
                    state = "cannot play: " + e.Message;
                }
                if (navigation != page.Navigation)
                    return;
                page.Playing[media] = state;
            }
        }

        /// <summary>Loads the page of each iframe of the page, as the web view does, and shows it in the frame's place.</summary>
        static async void Frames(WebView view)
        {
            var page = Pages.GetOrCreateValue(view);
            int navigation = page.Navigation;
            foreach (var frame in page.Document.DocumentNode.Descendants("iframe").Where(f => f.GetAttributeValue("src", "") != "").ToList())
            {
                string src = new Uri(new Uri(page.Url.StartsWith("http") ? page.Url : "http://localhost/"), HtmlEntity.DeEntitize(frame.GetAttributeValue("src", ""))).AbsoluteUri, html;
                try
                {
                    html = await Page(await Http.GetAsync(Device.ToSite(src)), src);
                }
                catch (HttpRequestException e)
                {
                    html = $"<p>Web page not available: {WebUtility.HtmlEncode(e.Message)}</p>";
                }
                if (navigation != page.Navigation)
                    return;
                var shown = new HtmlDocument();
                shown.LoadHtml(html);
                frame.AppendChildren(shown.DocumentNode.ChildNodes);
            }
        }

        static string MediaSource(HtmlNode media) =>
            HtmlEntity.DeEntitize(media.GetAttributeValue("src", null) ?? media.Descendants("source").FirstOrDefault()?.GetAttributeValue("src", null) ?? "");

        /// <summary>A PDF as the viewer shows it: the text its pages draw, a paragraph for each string shown (Tj, ', ") or array of strings (TJ).</summary>
        static string PdfText(byte[] pdf)
        {
            var text = new StringBuilder("<html><body>");
            foreach (Match stream in Regex.Matches(Encoding.Latin1.GetString(pdf), @"stream\r?\n(.*?)endstream", RegexOptions.Singleline))
            {
                string content = stream.Groups[1].Value;
                if (content.Length > 1 && content[0] == 'x')
                    try
                    {
                        using var inflate = new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(content)), CompressionMode.Decompress);
                        using var plain = new MemoryStream();
                        inflate.CopyTo(plain);
                        content = Encoding.Latin1.GetString(plain.ToArray());
                    }
                    catch (InvalidDataException) { }
                foreach (Match shown in Regex.Matches(content, @"\[((?:\((?:\\.|[^\\)])*\)|[^\]])*)\]\s*TJ|\(((?:\\.|[^\\)])*)\)\s*(?:Tj|'|"")"))
                {
                    var strings = shown.Groups[2].Success ? new[] { shown.Groups[2].Value }
                        : Regex.Matches(shown.Groups[1].Value, @"\(((?:\\.|[^\\)])*)\)").Select(m => m.Groups[1].Value).ToArray();
                    text.Append("<p>").Append(WebUtility.HtmlEncode(string.Concat(strings.Select(PdfString)))).Append("</p>");
                }
            }
            return text.Append("</body></html>").ToString();
        }

        /// <summary>A PDF literal string's text: its escapes (\n, \(, \ddd ...) read.</summary>
        static string PdfString(string literal) => Regex.Replace(literal, @"\\([0-7]{1,3}|.)", m => m.Groups[1].Value switch
        {
            "n" => "\n", "r" => "\r", "t" => "\t", "b" => "\b", "f" => "\f",
            var o when char.IsDigit(o[0]) => ((char)Convert.ToInt32(o, 8)).ToString(),
            var c => c,
        }, RegexOptions.Singleline);

        static bool IsChecked(Loaded page, HtmlNode node) => page.Checked.TryGetValue(node, out var on) ? on : node.Attributes.Contains("checked");

        static string Value(Loaded page, HtmlNode node) =>
            page.Values.TryGetValue(node, out var value) ? value : HtmlEntity.DeEntitize(node.Name == "textarea" ? node.InnerText : node.GetAttributeValue("value", ""));
    }
}
