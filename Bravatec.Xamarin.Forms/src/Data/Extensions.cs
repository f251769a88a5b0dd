using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    public static class StringExtentions
    {
        /// <summary>Writes each character above 127 as a \uXXXX escape, e.g. "café" gives "caf\u00e9".</summary>
        public static string EncodeNonAsciiCharacters(this string value)
        {
            if (value == null)
                return null;
            var sb = new StringBuilder();
            foreach (char c in value)
                sb.Append(c > 127 ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            return sb.ToString();
        }

        /// <summary>Turns \uXXXX escapes back into their characters.</summary>
        public static string DecodeEncodedNonAsciiCharacters(this string value)
        {
            if (value == null)
                return null;
            return Regex.Replace(value, @"\\u(?<Value>[a-fA-F0-9]{4})", m => ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString());
        }

        /// <summary>Text stored with \uXXXX escapes or HTML character references, as plain text.</summary>
        public static string ConvertUnicode(this string value)
        {
            return value == null ? null : WebUtility.HtmlDecode(DecodeEncodedNonAsciiCharacters(value));
        }

        public static bool IsValidEmail(this string value)
        {
            return !string.IsNullOrWhiteSpace(value) && Regex.IsMatch(value.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>An email address as stored: trimmed and lower case.</summary>
        public static string AsEmail(this string value)
        {
            return value?.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// The extension of a file path without its dot, e.g. "a/b.pdf" gives "pdf"; the given
        /// fallback when the path has none.
        /// </summary>
        public static string FileExtention(this string path, string fallback = null)
        {
            string extension = System.IO.Path.GetExtension(path)?.TrimStart('.');
            return string.IsNullOrEmpty(extension) && fallback != null ? fallback : extension;
        }

        /// <summary>The file name of a path without its extension, e.g. "a/b.pdf" gives "b".</summary>
        public static string GetFilenameFromPath(this string path)
        {
            return System.IO.Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>Applies a casing to a title.</summary>
        public static string Format(this string value, TextTransform transform)
        {
            switch (transform)
            {
                case TextTransform.Uppercase:
                    return value?.ToUpper();
                case TextTransform.Lowercase:
                    return value?.ToLower();
                default:
                    return value;
            }
        }

        /// <summary>
        /// A date as the MIRIVO services write it: "/Date(milliseconds)/" or a date text; null when
        /// empty or unreadable.
        /// </summary>
        public static DateTime? GetMirivoDateTime(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            var match = Regex.Match(value, @"/Date\((-?\d+)");
            if (match.Success)
                return DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(match.Groups[1].Value)).LocalDateTime;
            return DateTime.TryParse(value, CultureInfo.GetCultureInfo("en-GB"), DateTimeStyles.None, out DateTime date) ? date : (DateTime?)null;
        }

        /// <summary>
        /// A stored address as a full URL: surrounding space trimmed, "//host" and bare hosts given
        /// https, and spaces escaped.
        /// </summary>
        public static string GetUrl(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return value;
            string url = value.Trim();
            if (url.StartsWith("//"))
                url = "https:" + url;
            else if (!Regex.IsMatch(url, @"^[a-zA-Z][a-zA-Z0-9+.-]*:"))
                url = "https://" + url;
            return url.Replace(" ", "%20");
        }

        /// <summary>Opens the address in a new page with a web view, over the page on top.</summary>
        public static void OpenLinkInNewPage(this string url)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var main = Application.Current.MainPage;
                var top = main.Navigation.ModalStack.LastOrDefault() ?? main;
                top.Navigation.PushAsync(new ContentPage { Content = new WebView { Source = GetUrl(url) } });
            });
        }
    }

    public static class CollectionExtentions
    {
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }
    }

    /// <summary>
    /// Text and link helpers shared by the pages (the Shell's HelperMethods adds its own).
    /// </summary>
    public class HelperMethods
    {
        public static DateTime? GetMirivoDateTime(string value)
        {
            return value.GetMirivoDateTime();
        }

        public static string GetUrl(string value)
        {
            return value.GetUrl();
        }

        /// <summary>The first web address in a text, or an empty string.</summary>
        public static string GetUrlFromString(string text)
        {
            return Regex.Match(text ?? "", @"(https?://|www\.)[^\s<>""]+").Value;
        }

        public static void OpenLinkInNewPage(string url)
        {
            url.OpenLinkInNewPage();
        }

        /// <summary>The ordinal suffix of a number: "1" gives "st", "12" gives "th", "22" gives "nd".</summary>
        public static string ReturnAbbreviation(string number)
        {
            int.TryParse(number, out int n);
            if (n % 100 >= 11 && n % 100 <= 13)
                return "th";
            switch (n % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }

        /// <summary>A day or month name cut to three letters, e.g. "Monday" gives "Mon".</summary>
        public static string ShortenDayMonthText(string text)
        {
            return text != null && text.Length > 3 ? text.Substring(0, 3) : text;
        }

        /// <summary>The text of HTML or XAML markup, with tags removed and character references decoded.</summary>
        public static string StripHTMLXamlFromString(string text)
        {
            return text == null ? null : WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        }
    }
}
