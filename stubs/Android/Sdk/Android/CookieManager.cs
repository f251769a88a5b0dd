// Stand-in for Android.Webkit.CookieManager (Mono.Android): the cookie store the app's web views share.
using System;
using System.Net;

namespace Android.Webkit
{
    public class CookieManager
    {
        CookieContainer cookies = new CookieContainer();

        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>Stores a cookie given as a Set-Cookie header value, for the url.</summary>
        public void SetCookie(string url, string value)
        {
            lock (this)
                cookies.SetCookies(new Uri(url), value);
        }

        /// <summary>The Cookie header value for the url (null when there is none).</summary>
        public string GetCookie(string url)
        {
            lock (this)
            {
                var header = cookies.GetCookieHeader(new Uri(url));
                return header.Length == 0 ? null : header;
            }
        }

        public void RemoveAllCookie()
        {
            lock (this)
                cookies = new CookieContainer();
        }
    }
}
