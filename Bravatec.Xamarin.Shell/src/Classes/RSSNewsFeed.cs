using System;
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell.Classes
{
    /// <summary>
    /// An industry news article from the landing page's news feed (/v1/applanding/industrynews).
    /// </summary>
    public class RSSNewsFeed
    {
        public string Content { get; set; }
        public DateTime Create_Date { get; set; }
        public List<string> ImageUrls { get; set; } = new List<string>();
        public string Title { get; set; }
        public string Url { get; set; }
    }
}
