using System;
using System.Collections.Generic;
using Bravatec.Core.Models.Api.News;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>Why a message is being written.</summary>
    public enum MessageType
    {
        New,
        Reply,
        Forward,
        Event
    }
}

namespace Bravatec.Xamarin.Forms.Controls
{
    /// <summary>A video meeting arranged for an event or between users.</summary>
    public class VideoCall
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime Start_Date { get; set; }
        public DateTime End_Date { get; set; }
        public string External_Url { get; set; }
        public string Created_By { get; set; }
        public int Created_By_Id { get; set; }
        public bool Cancelled { get; set; }
        public DateTime? Cancelled_Date { get; set; }
    }

    /// <summary>Who or what a video call is for: Type 2 a user, 189 an event.</summary>
    public class VideoCallType
    {
        public int Type { get; set; }
        public int Id { get; set; }
    }

    /// <summary>An event booking a manager has approved.</summary>
    public class ManagerApprovedEventBookings
    {
        public int Id { get; set; }
        public int EventBookingId { get; set; }
        public int EventCourseId { get; set; }
        public int MultiUserId { get; set; }
        public string Booking_Full_Name { get; set; }
    }

    /// <summary>A value already recorded for a training record field (Type_Id).</summary>
    public class ExistingValues
    {
        public int Type_Id { get; set; }
        public string Value { get; set; }
    }

    public class NewsComments_View
    {
        public int NewsCommentsId { get; set; }
        public int NewsId { get; set; }
        public int MultiUserId { get; set; }
        public string Commenter { get; set; }
        public string Comments { get; set; }
        public DateTime CommentDate { get; set; }
        public bool Active { get; set; }
    }

    /// <summary>A news comment with the users tagged in it.</summary>
    public class TaggedNewsComment
    {
        public int NewsCommentsId { get; set; }
        public int NewsId { get; set; }
        public int MultiUserId { get; set; }
        public string Commenter { get; set; }
        public string Comments { get; set; }
        public DateTime CommentDate { get; set; }
        public bool Active { get; set; }
        public List<News_Tag> Tags { get; set; }
    }

}

namespace Bravatec.Xamarin.Forms.Controls.CampusHomepage
{
    /// <summary>What the app reports about itself when it opens a campus session.</summary>
    public class SessionProperties
    {
        public int ApplicationId { get; set; }
        public bool App { get; set; }
        public string CurrentDomain { get; set; }
        public string IP_Address { get; set; }
        public string Url { get; set; }
        public string BrowserName { get; set; }
        public string BrowserPlatform { get; set; }
        public string BrowserVersion { get; set; }
        public string UserAgent { get; set; }
        public string Version { get; set; }
    }
}

namespace Bravatec.Xamarin.Forms.EventArguments
{
    /// <summary>An extra value recorded on an incident (e.g. a witness or an injury).</summary>
    public class IncidentExtras
    {
        public int Id { get; set; }
        public int IncidentId { get; set; }
        public string Reference { get; set; }
        public string Value { get; set; }
        public int CreateId { get; set; }
        public DateTime CreateDate { get; set; }
        public int AmendId { get; set; }
        public DateTime AmendDate { get; set; }
    }
}

namespace Bravatec.Xamarin.Forms.Helpers
{
    /// <summary>A pick of a photo or video from the device; GotImage tells which was asked for.</summary>
    public class MediaPicker
    {
        public bool GotImage { get; set; }
    }
}
