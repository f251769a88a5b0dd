/*
 * Holds one social learning post as the API returns it: author, site, category, title,
 * description, tags and file type, the moderation fields, the like, dislike and comment counts
 * with the user's own Liked and Disliked flags, and the upload's start and end dates.
 * SocialWithReadFlag extends it with read state.
 */
using System;
using Bravatec.Core;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A social learning post (user upload) with its moderation state and reactions.
    /// </summary>
    public class UserUploads : NotifyChangedProperty
    {
        public int? Approved { get; set; }
        public string Author { get; set; }
        public string Category { get; set; }
        public int? CheckedById { get; set; }
        public DateTime? CheckedDate { get; set; }
        public int? Comments { get; set; }
        public string Description { get; set; }
        public bool? Disliked { get; set; }
        public int? Dislikes { get; set; }
        public string FileType { get; set; }
        public int Id { get; set; }
        public bool? Liked { get; set; }
        public int? Likes { get; set; }
        public int MultiUserId { get; set; }
        public int? Rejected { get; set; }
        public string SiteName { get; set; }
        public string Tags { get; set; }
        public string Title { get; set; }
        public DateTime? UploadEndDate { get; set; }
        public DateTime? UploadStartDate { get; set; }
    }
}
