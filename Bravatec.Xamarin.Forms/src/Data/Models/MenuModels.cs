using System.Collections.Generic;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A page of the user's activity feed, with the summary that carries the unseen count.</summary>
    public class ActivityFeed
    {
        public List<ActivityView> l_ResActivity { get; set; } = new List<ActivityView>();
        public ActivityView av_Summary { get; set; }
    }

    /// <summary>
    /// Where an activity entry leads, read from its Action JSON: Type_Id picks the destination, Id and
    /// Parent_Id the record.
    /// </summary>
    public class JSONActions
    {
        public int Type_Id { get; set; }
        public int Id { get; set; }
        public int Parent_Id { get; set; }
    }

    /// <summary>Every event date in a window, whoever trains it.</summary>
    public class AllEvents
    {
        public List<Events_View> l_AllEvents { get; set; } = new List<Events_View>();
    }

    /// <summary>A kind of event course, by the id events name as their type.</summary>
    public class EventCourseNames
    {
        public long? EventCourseNamesId { get; set; }
    }

    /// <summary>The user's appraisal assignments with the links configured for their site.</summary>
    public class AppraisalAssignData
    {
        public List<AppraisalAssignView> l_Assigns { get; set; } = new List<AppraisalAssignView>();
        public List<GenericLink> l_Links { get; set; } = new List<GenericLink>();
    }

    /// <summary>A pathway a user can open.</summary>
    public class GetPathwayResult
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A user with their position, picture and bio, as the points and team pages show them.</summary>
    public class MultiUserSummaryProfile
    {
        public int MultiUserId { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }
        public string Position { get; set; }
        public int PositionId { get; set; }
        public string ProfileUrl { get; set; }
        public string Bio { get; set; }
    }

    /// <summary>The courses assigned to the user: products and custom courses, each with its status.</summary>
    public class ParentMultiUsersCourses
    {
        public List<MultiUsersValidUsers_Employees_View> l_Products { get; set; } = new List<MultiUsersValidUsers_Employees_View>();
        public List<MultiUsersValidCustomCourses_View> l_CustomCourses { get; set; } = new List<MultiUsersValidCustomCourses_View>();
    }

    /// <summary>A product a user may take, with their status and percentage done.</summary>
    public class MultiUsersValidUsers_Employees_View
    {
        public int ProductId { get; set; }
        public string CurrentStatus { get; set; }
        public double PercentageComplete { get; set; }
    }

    /// <summary>A custom course a user may take, with their status and percentage done (null before they start).</summary>
    public class MultiUsersValidCustomCourses_View
    {
        public int CustomCoursesId { get; set; }
        public string CurrentStatus { get; set; }
        public double? PercentageComplete { get; set; }
    }
}

namespace Bravatec.Xamarin.Forms.Enums
{
    /// <summary>What kind of media the user picked or captured.</summary>
    public enum ContentType
    {
        None,
        Photo,
        Video
    }

    /// <summary>Activity codes RecordActivity records (34: a tap or selection, 37: search text changed).</summary>
    public enum UserActivity
    {
        Bookshelf = 34,
        Interaction = 37
    }

    /// <summary>Generic configuration keys.</summary>
    public enum GenericConfigType
    {
        UserProfileSections = 3,
        TALLAVANHideUniformDiscountWidget = 4,
        MultiDisableBadges = 5
    }
}
