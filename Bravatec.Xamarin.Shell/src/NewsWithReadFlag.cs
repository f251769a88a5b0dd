/*
 * Holds one news post as the news API returns it, along with the signed-in user's read and like
 * state, the comment and like counts, the live window and the thumbnail details. It is a plain
 * data carrier and holds no logic.
 */
using System;
using System.Collections.Generic;
using Bravatec.Core;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A news post with the signed-in user's read and like state (/v1/News/All).
    /// </summary>
    public class NewsWithReadFlag : NotifyChangedProperty
    {
        /// <summary>
        /// Caption and NewsContent store their values in these protected fields, so derived types
        /// can read or set them directly. The property setters raise no change notification.
        /// </summary>
        protected string _caption;
        protected string _newsContent;

        public int Active { get; set; }
        public int? AllowComments { get; set; }
        public string Author { get; set; }
        public string Caption { get => _caption; set => _caption = value; }
        public DateTime CreateDate { get; set; }
        public double ThumbnailHeight { get; set; }
        public int CreateId { get; set; }
        public int? GlobalNews { get; set; }
        /// <summary>
        /// HasLiked and HasRead are nullable, so a post returned without read or like state stays
        /// null rather than zero.
        /// </summary>
        public int? HasLiked { get; set; }
        public int? HasRead { get; set; }
        public List<string> ImageUrls { get; set; } = new List<string>();
        public DateTime? Live_End_Date { get; set; }
        public DateTime? Live_Start_Date { get; set; }
        public int MultiId { get; set; }
        public string NewsContent { get => _newsContent; set => _newsContent = value; }
        public int NewsId { get; set; }
        public string NewsTitle { get; set; }
        public string NewsType { get; set; }
        public int? NoOfComments { get; set; }
        public int? NoOfLikes { get; set; }
        public int Paged { get; set; }
        public string Position { get; set; }
        public int? Priority { get; set; }
        public DateTime? ReadDate { get; set; }
        public string Site { get; set; }
        public string ThumbnailContentURL { get; set; }
        public string ThumbnailFileName { get; set; }
        public string ThumbnailResourceId { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Url { get; set; }
    }
}
