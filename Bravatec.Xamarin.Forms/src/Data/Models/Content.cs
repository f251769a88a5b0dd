/*
 * Plain data models with public settable properties and no behaviour. They are shaped for JSON, so
 * when an answer is read with Newtonsoft (as DataAccess does), each property is matched to the
 * JSON field of the same name. Renaming a property therefore changes which field it reads and
 * writes.
 */
using System;
using System.Collections.Generic;
using PCLStorage;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>A document stored for a user or attached to an item (ItemId) of a given DocumentType.</summary>
    public class Documents
    {
        public int DocumentId { get; set; }
        public string DocumentName { get; set; }
        public string DocumentType { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public string AzureUrl { get; set; }
        public int ItemId { get; set; }
        public int? MultiUserId { get; set; }
        public int? CreateId { get; set; }
        public int Active { get; set; }
        public bool DefaultDocument { get; set; }
        /// <summary>
        /// Nullable, so it stays null when the JSON has no upload date. The non-nullable ints above
        /// stay 0 in that case.
        /// </summary>
        public DateTime? UploadDate { get; set; }
    }

    /// <summary>Progress of a download, reported to the caller until Complete (or an Exception).</summary>
    public class DownloadEventArgs : EventArgs
    {
        public bool Complete { get; set; }
        /// <summary>
        /// Held as text rather than a number, so a caller that needs a number must parse it first.
        /// </summary>
        public string CurrentPercentage { get; set; }
        public Exception Exception { get; set; }
        /// <summary>
        /// The file handle from PCLStorage. It is separate from Complete and Exception, so a
        /// handler should check those before using it.
        /// </summary>
        public IFile File { get; set; }
    }

    /// <summary>A course (product or custom course) the user can take.</summary>
    public class ProductsUsed
    {
        public int ProductId { get; set; }
        /// <summary>
        /// Both ids are plain ints, so an id missing from the JSON stays 0. A zero cannot be told
        /// apart from an absent id.
        /// </summary>
        public int CustomCourseId { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public string Colour { get; set; }
        public string IconUrl { get; set; }
        public string ImageUrl { get; set; }
        public string ScormLaunchUrl { get; set; }
        public int HTML5Live { get; set; }
        public bool Active { get; set; }
        public bool Enabled { get; set; }
        public string DisabledTitle { get; set; }
        public string DisabledReason { get; set; }
    }

    /// <summary>A user's course statistics (counts per state) from the MIRIVO services.</summary>
    public class MIRIVONextGenStatsSummary
    {
        public int ProductId { get; set; }
        public int NoPassed { get; set; }
        public int Failed { get; set; }
        public int PartComplete { get; set; }
        public int NotStarted { get; set; }
        public double AverageCompletionTime { get; set; }
        /// <summary>
        /// MIRIVO dates arrive as text. GetMirivoDateTime turns "/Date(ms)/" or en-GB date text
        /// into a DateTime?. For example, "/Date(0)/" gives 1 January 1970 UTC, shown in local
        /// time.
        /// </summary>
        public string LastLogin { get; set; }
        public string LastCourseAccessed { get; set; }
    }

    public class MIRIVOTrainingRecord
    {
        public int ProductId { get; set; }
        public int MultiUserId { get; set; }
        public string Description { get; set; }
        public string Supplier { get; set; }
        public string Outcome { get; set; }
        /// <summary>
        /// Kept as text like LastLogin, so any date comparison must first go through
        /// GetMirivoDateTime, which gives null for empty or unreadable values.
        /// </summary>
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }

    public class MIRIVOBadgeData
    {
    }

    /// <summary>A video in a playlist: the resource and the file it is stored as.</summary>
    public class GetPlaylistItemsResult
    {
        public int ResourceId { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>A news item as created or edited.</summary>
    public class News_View
    {
        public int NewsId { get; set; }
        public int MultiId { get; set; }
        public int CreateId { get; set; }
        public string NewsTitle { get; set; }
        public string NewsType { get; set; }
        public string NewsContent { get; set; }
        public string Caption { get; set; }
        public int Active { get; set; }
        public int? AllowComments { get; set; }
        public int GlobalNews { get; set; }
        /// <summary>
        /// Has no initializer, so it is null when the JSON carries no tags. AlternativeDependancies
        /// below is different: it always starts as an empty list.
        /// </summary>
        public List<Bravatec.Core.Models.Api.News.News_Tag> Tags { get; set; }
    }

    /// <summary>A comment on a user upload (social learning post), with who made it.</summary>
    public class UserUploadsComments_Extended
    {
        public int Id { get; set; }
        public int UserUploadId { get; set; }
        public string Comment { get; set; }
        public string Commenter { get; set; }
        public bool Active { get; set; }
        public int Create_Id { get; set; }
        /// <summary>
        /// Not nullable, so a missing creation date becomes DateTime.MinValue. The amend and flag
        /// dates stay null instead.
        /// </summary>
        public DateTime Create_Date { get; set; }
        public int? Amend_Id { get; set; }
        public DateTime? Amend_Date { get; set; }
        public int? Flagged_Id { get; set; }
        public DateTime? Flagged_Date { get; set; }
    }

    public class UserUploadsLikes
    {
        public int Like { get; set; }
        public int Dislike { get; set; }
    }

    public class UserUploadsRatings
    {
        public int Rating { get; set; }
    }

    public class GetUserUploadsSummaryResult
    {
        public int Likes { get; set; }
        public int Dislikes { get; set; }
        /// <summary>
        /// A double, so averages such as 3.5 keep their fraction. The like and dislike counts are
        /// whole numbers.
        /// </summary>
        public double AverageRating { get; set; }
    }

    /// <summary>A question of a survey or quiz section.</summary>
    public class Generic_SurveyQuestion
    {
        public int Id { get; set; }
        public int SurveyId { get; set; }
        public int SectionId { get; set; }
        public int QuestionTypeId { get; set; }
        /// <summary>
        /// Nullable, unlike QuestionOrder. A question without a display order has null here and
        /// still has a QuestionOrder.
        /// </summary>
        public int? DisplayOrder { get; set; }
        public int QuestionOrder { get; set; }
        public string QuestionDescription { get; set; }
        public string QuestionParameters { get; set; }
        public string Information { get; set; }
        /// <summary>
        /// Held as text rather than a bool, so code testing for mandatory questions must compare
        /// the string.
        /// </summary>
        public string Mandatory { get; set; }
        /// <summary>The question shown only after question Dependancy_Id is answered Dependancy_Value (or one of AlternativeDependancies).</summary>
        public int? Dependancy_Id { get; set; }
        public string Dependancy_Value { get; set; }
        /// <summary>
        /// Starts empty, so a question whose JSON lacks this field still has a list to search. When
        /// the field is present, Newtonsoft fills the existing list.
        /// </summary>
        public List<string> AlternativeDependancies { get; set; } = new List<string>();
    }

    public class Generic_SurveySection
    {
        public int Id { get; set; }
        public int SurveyId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int Order { get; set; }
    }
}
