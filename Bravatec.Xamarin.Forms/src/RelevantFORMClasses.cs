/*
 * Defines the data shapes the Forms app passes around for authorisations, events and bookings,
 * incidents, news recipients, sites, surveys and users, plus one reusable list cell. Nearly all of
 * these types are plain containers. Many use public fields rather than properties, and
 * Xamarin.Forms bindings resolve properties only, so code can read those fields but a binding path
 * cannot. ListViewRowWithStatus builds its whole layout in its constructor and takes every text,
 * colour and spacing value from the bound item by property name. Generic_Survey and SurveyList add
 * read-only properties that rebuild display strings from raw survey values on every read.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using Bravatec.Xamarin.Shell;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// The id types are mixed: MultiId is int, while the authorisation, group, assign and user ids
    /// are decimal. Assigning those to int variables needs an explicit cast.
    /// </summary>
    public class AuthorisationsAssign_View
    {
        public DateTime? SelfAuthDate;
        public DateTime? AuthorisedDate;
        public DateTime? CommentDate;
        public DateTime? NADate;
        public int MultiId;
        public int? Protected;
        public int? AllowComments;
        public int? CommentId;
        public int? ManagerMultiUserId;
        public int? AllowGroupComments;
        public int? NA;
        public int? ShowNAOption;
        public int? SiteId;
        public int? GroupDisplayOrder;
        public int? AuthDisplayOrder;
        public string Title;
        public string Firstname;
        public string Surname;
        public string AuthorisationGroup;
        public string AuthorisationDescription;
        public string AuthoriserFirstname;
        public string AuthoriserSurname;
        public string Comments;
        public string EmployeeComments;
        public string Commentor;
        public Byte? Is_Parent_Auth;
        public decimal AuthorisationGroupId;
        public decimal AuthorisationId;
        public decimal MultiUserId;
        public decimal AuthorisationAssignId;
        public decimal? AuthorisedById;
    }

    public class GenericIntResult
    {
        public int Result;
    }

    public class GetMultiUserResourcesViewedResult
    {
        public int ResourceId;
    }

    public class InsertUpdateIncidentResult
    {
        public int IncidentId;
    }

    /// <summary>
    /// All three coordinates are non-nullable doubles, so an unset position reads as 0, 0, 0 rather
    /// than null. Only a reference to a Location, such as Events_View.EventLocation, can be null.
    /// </summary>
    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
    }

    public class MultiUserHasSiteDescendantsResult
    {
        public int HasSiteDescendants;
    }

    /// <summary>
    /// Recipient inherits Type and Id from NewsRecipients, which is declared after it; declaration
    /// order does not matter in C#.
    /// </summary>
    public class Recipient : NewsRecipients
    {
        public string Description { get; set; }
    }

    public class NewsRecipients
    {
        public string Type { get; set; }
        public int Id { get; set; }
    }

    public class NewsViewWithRecipients : News_View
    {
        /// <summary>
        /// The list is typed as the base NewsRecipients, so it can also hold Recipient objects.
        /// Reading Description from an entry needs a cast to Recipient.
        /// </summary>
        public List<NewsRecipients> l_Recipients { get; set; }
    }

    public class SendMessageAdvancedResult
    {
        public int TotalRecipients;
        public int MessageId;
    }

    /// <summary>
    /// List cell whose layout is built once in the constructor, with every shown value coming from
    /// bindings. The item set as BindingContext must expose properties named TitleText,
    /// DescriptionText, SurveyStatus, TextColour, BackgroundColour, DividerColour and Spacing. If
    /// the item lacks one of these names, the matching target keeps its default or initial value.
    /// </summary>
    public class ListViewRowWithStatus : ViewCell
    {
        public ListViewRowWithStatus()
        {
            Label lbl_MainLabel = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = 13,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            lbl_MainLabel.SetBinding(Label.TextProperty, "TitleText");
            // Once the item supplies TextColour, this binding replaces the black set above. All
            // three labels share that one bound colour.
            lbl_MainLabel.SetBinding(Label.TextColorProperty, "TextColour");


            Label lbl_Description = new Label
            {
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize =  10,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // Android gets a 9-point description; other platforms keep 10.
            if (Device.OS == TargetPlatform.Android)
            {
                lbl_Description.FontSize = 9;
            }
            lbl_Description.SetBinding(Label.TextProperty, "DescriptionText");
            lbl_Description.SetBinding(Label.TextColorProperty, "TextColour");

            // Two-row, one-column grid that stacks the title over the description. StartAndExpand
            // lets it take the spare width in the horizontal stack, which pushes the status label
            // toward the right.
            Grid grid = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowSpacing = 0
            };


            // Text starts empty and is replaced by the item's SurveyStatus once bound.
            Label lbl_Status = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Text = "",
                FontSize = 13
            };
            lbl_Status.SetBinding(Label.TextProperty, "SurveyStatus");
            lbl_Status.SetBinding(Label.TextColorProperty, "TextColour");

            // The title row has a fixed height of 15 units, or 25 on Android. The description row
            // below it is Auto and sizes to its text.
            double HeightRequest = 15;

            if (Device.OS == TargetPlatform.Android)
            {
                HeightRequest = 25;
            }

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(HeightRequest, GridUnitType.Absolute) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            // Added without coordinates, the title lands in column 0, row 0; the description goes
            // to column 0, row 1.
            grid.Children.Add(lbl_MainLabel);
            grid.Children.Add(lbl_Description, 0, 1);

            // Transparent boxes 10 units wide keep the content away from the left and right edges
            // of the row.
            BoxView leadingSpacer = new BoxView { WidthRequest = 10, BackgroundColor = Color.Transparent };
            BoxView trailingSpacer = new BoxView { WidthRequest = 10, BackgroundColor = Color.Transparent };


            StackLayout l_MainLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    leadingSpacer,
                    grid,
                    lbl_Status,
                    trailingSpacer
                }
            };
            // The background is bound on the stack rather than the whole grid, so the bound colour
            // fills only the content row, not the Spacing row beneath it.
            l_MainLayout.SetBinding(StackLayout.BackgroundColorProperty, "BackgroundColour");


            Grid rowGrid = new Grid();

            // The content row is fixed at 40 units, or 50 on Android. The grid's full height is
            // that plus the Spacing row: on Android, a Spacing of 10 absolute units gives 50 + 10
            // = 60.
            double contentRowHeight = 40;
            if (Device.OS == TargetPlatform.Android)
            {
                contentRowHeight = 50;
            }

            rowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(contentRowHeight, GridUnitType.Absolute) });
            RowDefinition rd = new RowDefinition();
            // The second row's height is read from the item's Spacing, so it is the only row
            // height that can differ per item.
            rd.SetBinding(RowDefinition.HeightProperty, "Spacing");

            rowGrid.RowDefinitions.Add(rd);
            // No row is given, so the content stack occupies row 0.
            rowGrid.Children.Add(l_MainLayout);


            // The divider also goes into row 0 with End alignment, so it overlaps the bottom line
            // of the content row. Because it is added after the stack, it is drawn on top of it.
            BoxView boxDivider = new BoxView {  HeightRequest = 1, VerticalOptions = LayoutOptions.End };
            boxDivider.SetBinding(BoxView.BackgroundColorProperty, "DividerColour");
            rowGrid.Children.Add(boxDivider);


            // Assigning View makes rowGrid the cell's content. The controls are held only in
            // locals, so after construction they change only through their bindings.
            View = rowGrid;
        }
    }

    public class CreateEventBookingResult
    {
        public int EventBookingId;
    }

    public class BookEvent
    {
        public bool BookMyStaff { get; set; }
        public string bookingConfig { get; set; }
        public int MultiUserId { get; set; }
        public int bookingPendingSystem { get; set; }
        public List<Events_View> currentEvents { get; set; }
        
        /// <summary>
        /// These seven properties share names and types with fields of Events_View. The nullable
        /// counts let capacity and bookings stay null instead of 0.
        /// </summary>
        public int EventCourseId { get; set; }
        public int EventCourseNamesId { get; set; }
        public string CourseName { get; set; }
        public DateTime? EventDate { get; set; }
        public int? MaxAttendees { get; set; }
        public int? TotalBookings { get; set; }
        public int? Cancelled { get; set; }
        /// <summary>The event course being booked.</summary>
        public Bravatec.Core.Models.Api.Event.Course bookingType { get; set; }
        /// <summary>Books even when the user is already on the same course or another event that day.</summary>
        public bool ByPassDupeMessage { get; set; }
        public bool ByPassSameDayMessage { get; set; }
    }

    /// <summary>
    /// BookedOn and Reason travel together. l_MultiUsers stays null unless assigned, so readers
    /// should check it before use.
    /// </summary>
    public class BookEventReturn
    {
        public bool BookedOn { get; set; }
        public string Reason { get; set; }
        public List<MultiUser> l_MultiUsers { get; set; }
    }

    public class CreateEventCourseResult
    {
        public int EventCourseId;
    }

    public class CreateEventCoursesNamesResult
    {
        public int EventCourseNamesId;
    }

    public class CreateEventVenuesResult
    {
        public int EventVenuesId;
    }

    public class CreateNewsResult
    {
        public int NewsId;
        public int TotalRecipients;
    }

    /// <summary>
    /// Each approval and rejection date is nullable and can be left null on its own. CreateDate is
    /// non-nullable and reads as DateTime.MinValue when never set.
    /// </summary>
    public class EventPendingBooking
    {
        public int Id;
        public int MultiUserId;
        public int EventCourseId;
        public int ManagerMultiUserId;
        public int BookingId;
        public string EmployeeFirstname;
        public string EmployeeSurname;
        public string ManagerFirstname;
        public string ManagerSurname;
        public DateTime CreateDate;
        public DateTime? ManagerApprovedDate;
        public DateTime? ManagerRejectedDate;
        public DateTime? OrganiserApprovedDate;
        public DateTime? OrganiserRejectedDate;
        public bool PendingSystemOnly { get; set; }

        public Events_View EventView { get; set; }

        /// <summary>
        /// Every new instance starts with the label text "Event" unless a caller replaces it.
        /// </summary>
        public string EventLabelText { get; set; } = "Event";


    }

    public class Events_View
    {
        /// <summary>
        /// EventDate, EventEndDate and FinishTime are nullable DateTimes, while StartDate is a
        /// string, so start and end values arrive in different types.
        /// </summary>
        public DateTime? EventDate;
        public DateTime? EventEndDate;
        public DateTime? FinishTime;
        public decimal? EventCost;
        public int EventCourseId;
        public int EventTrainerId;
        public int EventVenueId;
        public int EventCourseNamesId;
        public int MultiId;
        public int EventCourseActive;
        public int VideoCallId;
        public int? Attendees;
        public int? EventOrganiser;
        public int? InviteOnly;
        public int? MinAttendees;
        public int? MaxAttendees;
        public int? TotalBookings;
        public int? Cancelled;
        public string CourseName;
        public string Trainer;
        public string Organiser;
        public string VenueName;
        public string Address1;
        public string Address2;
        public string Address3;
        public string Town;
        public string County;
        public string Postcode;
        public string CourseType;
        public string ExternalReference;
        public string Agenda;
        public string StartDate;
        /// <summary>
        /// Refers to the Location class above and is null unless assigned.
        /// </summary>
        public Location EventLocation;
    }

    /// <summary>
    /// Most values here are nullable bytes, ints or strings, so null stays distinct from 0 or empty
    /// text.
    /// </summary>
    public class Incidents
    {
        public byte? RiddorReportable;
        public byte? ReportedToAuthorities;
        public byte? Claim;
        public byte? PhotoProof;
        public byte? RiskAssessment;
        public byte? Escalated;
        public byte? EOReportIssued;
        public byte? EORatingGiven;
        public byte? FireBrigade;
        public byte? Police;
        public byte? PubClosure;
        public byte? ProductReachGuest;
        public byte? GuestContacted;
        public byte? GP;
        public byte? GPSample;
        public byte? PubTeamIllness;
        public byte? EHInvolvement;
        public byte? Machines;
        public byte? Injured;
        public byte? GoodwillGesture;
        public byte? AlarmActivated;
        public byte? Sensitive;
        public byte? Resolved;
        public byte? BDMNotified;
        public DateTime? IncidentDate;
        public DateTime? CreateDate;
        public DateTime? NoFurtherActionDate;
        public DateTime? InjuredPartyDOB;
        public DateTime? DateReported;
        public DateTime? ProductUseByDate;
        public DateTime? ProductDeliveryDate;
        public DateTime? PubNotifiedDate;
        public decimal? EstimatedLoss;
        /// <summary>
        /// IncidentId, MultiUserId and CreateId are the only non-nullable ints here, and they read
        /// 0 until set.
        /// </summary>
        public int IncidentId;
        public int MultiUserId;
        public int CreateId;
        public int? InjuredPartyAge;
        public int? InjuredPartyOffWork;
        public int? Unconscious;
        public int? Rescuscitation;
        public int? HospitalOver24H;
        public int? Witnesses;
        public int? OffendingPartyAge;
        public int? OffendingPartyOffWork;
        public int? NoFurtherActionUserId;
        public int? WetDry;
        public int? Lighting;
        public int? Ambulance;
        public int? CCTVRetained;
        public int? PartyAdults;
        public int? PartyChildren;
        public int? IllAdults;
        public int? IllChildren;
        public int? MealsSold;
        public int? BDM;
        public int? OM;
        public int? OD;
        public int? Submitted;
        public string IncidentTime;
        public string Telephone;
        public string InjuredPartyName;
        public string InjuredPartyAddress;
        public string InjuredPartyGender;
        public string InjuredPartyRelationship;
        public string InjuredPartyJobTitle;
        public string IncidentLocation;
        public string IncidentType;
        public string IncidentDescription;
        public string Injury;
        public string BodyPartInjured;
        public string TreatmentGiven;
        public string TreatmentDetails;
        public string WitnessDetails;
        public string OtherComments;
        public string Region;
        public string TypeOfIncident;
        public string OffendingPartyName;
        public string OffendingPartyAddress;
        public string OffendingPartyGender;
        public string OffendingPartyRelationship;
        public string OffendingPartyJobTitle;
        public string ReportedBy;
        public string HSEIncidentNumber;
        public string ExcessOfClaim;
        public string PaidByClient;
        public string KindOfAccident;
        public string InjuredPartyTelephone;
        public string InjuredPartyEmail;
        public string DirectToHospital;
        public string OffWorkSevenDays;
        public string FuturePrevention;
        public string EscalatedName;
        public string SupportCentreNotes;
        public string ReasonForClosure;
        public string ClosureDuration;
        public string Improvements;
        public string EOName;
        public string EOTelephone;
        public string EOEmail;
        public string EOIssuesRaised;
        public string EORatingScore;
        public string ProductName;
        public string ProductCode;
        public string ProductDistributor;
        public string ProductBatchCode;
        public string ProductQuantityAffected;
        public string ProductQualityIssue;
        public string SupplierResponseReceived;
        public string FoodSubstance;
        public string Symptoms;
        public string PubTeamIllnessDesc;
        public string EHInvolvementDesc;
        public string CrimeReference;
        public string Weapon;
        public string InjuredPartyTitle;
        public string GuestComplaintRefNo;
        public string FHSM;
        public string AllToNotify;
        public string FireCause;
        public string EnteredBy;
        public string EnteredByPosition;
    }

    public class PathwayProgression
    {
        public int Id;
        public int Object_Id;
        public int Generic_Configuration_Table_Id;
        public int Parent_Id;
        public int Create_Id;
        public int Amend_Id;
        public int? Icon_Id;
        public int? Ranked;
        public int? Return_Ranked;
        public string Title;
        public string Information;
        /// <summary>
        /// The two percentage bounds are plain decimals. Nothing in this class relates them, so
        /// their ordering is left to the code that fills them.
        /// </summary>
        public decimal Percentage_Lower_Bound;
        public decimal Percentage_Upper_Bound;
        public DateTime? Create_Date;
        public DateTime? Amend_Date;
        public bool Active;
    }

    public class Site_View
    {
        public int MultiId;
        public int SiteMultiUserId;
        public int? SiteId;
        public int? DivisionId;
        public string SiteName;
        public string Name;
        public string ExternalReference;
        public string Division;
        public string Region;
        public string Address;
        public string SiteNo;
        public string Description;
    }

    public class SurveyDescriptions
    {
        public int Id { get; set; }
        public bool Active { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime LiveStartDate { get; set; }
        public DateTime LiveEndDate { get; set; }
        public int? Display_Type { get; set; }
        /// <summary>
        /// LiveStartDate and LiveEndDate are non-nullable, so an unset date reads as
        /// DateTime.MinValue. l_Assigns is null until assigned.
        /// </summary>
        public List<Generic_Survey> l_Assigns { get; set; }
    }

    public class Generic_Survey
    {
        public int SurveyId { get; set; }
        public int SurveyAssignId { get; set; }
        public string Title { get; set; }
        public string Status { get; set; }
        public string Description { get; set; }
        public DateTime LiveStartDate { get; set; }
        public DateTime LiveEndDate { get; set; }
        public DateTime CreateDate { get; set; }
        public bool Active { get; set; }
        public decimal Percentage_Complete { get; set; }
        public int? Display_Type { get; set; }

        /// <summary>
        /// Title goes through StringExtentions.ConvertUnicode first, and that result goes through
        /// HelperMethods.StripHTMLXamlFromString. Nothing is cached, so both run again on every
        /// read.
        /// </summary>
        public string TitleFormatted { get { return HelperMethods.StripHTMLXamlFromString(StringExtentions.ConvertUnicode(Title)); } }
        public string StatusFormatted { get { return StringExtentions.ConvertUnicode(Status); } }
        /// <summary>
        /// In the "dd/MM/yy" pattern, "/" is the current culture's date separator, so the separator
        /// can differ by culture. Day and month are two digits, and the year is shown by its last
        /// two digits.
        /// </summary>
        public string StartDateFormatted { get { return "Start: " + LiveStartDate.ToString("dd/MM/yy"); } }
        public string EndDateFormatted { get { return "End: " + LiveEndDate.ToString("dd/MM/yy"); } }
    }

    /// <summary>
    /// Ties one answer string to an assignment and a question through SurveyAssignId and
    /// SurveyQuestionId. LatestStatus in the shell namespace holds a list of these.
    /// </summary>
    public class Generic_SurveyAnswer
    {
        public int Id;
        public int SurveyAssignId;
        public int SurveyQuestionId;
        public string Answer;
        public bool Active;
        public int CreateId;
        public int AmendId;
        public DateTime CreateDate;
        public DateTime AmendDate;
    }

    public class SurveyList : SurveyStatus
    {
        public string Active;

        /// <summary>
        /// Uses the same two-step formatting as Generic_Survey.TitleFormatted, recomputed on each
        /// read.
        /// </summary>
        public string TitleFormatted { get { return HelperMethods.StripHTMLXamlFromString(StringExtentions.ConvertUnicode(Title)); } }
        public string StatusFormatted { get { return StringExtentions.ConvertUnicode(Status); } }
        /// <summary>
        /// LiveStartDate is nullable, so when it is unset the ?. operator gives null and the result
        /// is just "Start: ". Unlike Generic_Survey, the year here has four digits.
        /// </summary>
        public string StartDateFormatted { get { return "Start: " + LiveStartDate?.ToString("dd/MM/yyyy"); } }
        public string EndDateFormatted { get { return "End: " + LiveEndDate?.ToString("dd/MM/yyyy"); } }
    }

    /// <summary>
    /// Base class of SurveyList. Unlike Generic_Survey, its live dates are nullable, while
    /// CreateDate stays non-nullable.
    /// </summary>
    public class SurveyStatus
    {
        public int SurveyId { get; set; }
        public int SurveyAssignId { get; set; }
        public string Status { get; set; }
        public DateTime CreateDate { get; set; }
        public decimal Percentage_Complete { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? LiveStartDate { get; set; }
        public DateTime? LiveEndDate { get; set; }
        public int? Display_Type { get; set; }
        public int Multiuserid { get; set; }
    }

    /// <summary>
    /// Many values, such as Admin and ResetPassword, are int? rather than bool, so reading them
    /// needs a null check and a comparison. Include_In_Directory and Start_Visible are the only
    /// byte? members.
    /// </summary>
    public class MultiUser
    {
        public byte? Include_In_Directory;
        public byte? Start_Visible;
        public DateTime? CreateDate;
        public DateTime? AmendDate;
        public DateTime? LastLogin;
        public DateTime? DateofBirth;
        public DateTime? LeaveDate;
        public DateTime? StartDate;
        public DateTime? LockoutDateTime;
        public int MultiUserId;
        public int MultiId;
        public int? CreateId;
        public int? AmendId;
        public int? Active;
        public int? PositionId;
        public int? SiteId;
        public int? StaffId;
        public int? Admin;
        public int? CustomCourseCreator;
        public int? ResitAdmin;
        public int? ShowReports;
        public int? CompanyAdmin;
        public int? AuthorisationAdmin;
        public int? TrainingRecordAdmin;
        public int? DocumentsAdmin;
        public int? ComplaintsAdmin;
        public int? IncidentAdmin;
        public int? MenuSelector;
        public int? EnforcementLiaisonAdmin;
        public int? EnquiriesAdmin;
        public int? QuestionBankTool;
        public int? AppraisalAdmin;
        public int? ResetPassword;
        public int? RolesAdmin;
        public int? DivisionId;
        public int? TCsConfirmed;
        public int? Directory_Position_Id;
        public int? Image_Id;
        public int? VirtualUser;
        public int? FailedLoginCount;
        public string Title;
        public string Firstname;
        public string Initials;
        public string Surname;
        public string Telephone;
        public string Mobile;
        public string Email;
        public string UserName;
        public string Password;
        public string ReminderQuestion;
        public string ReminderAnswer;
        public string ExternalReference;
        public string Segment;
        public string HomeAddress1;
        public string HomeAddress2;
        public string HomeAddress3;
        public string HomeTown;
        public string HomeCounty;
        public string HomePostcode;
        public string Directory_Bio;
        public string ExternalReference2;
        public string Password_Hash;
        public string Salt;
        public string Gender;
        public string NINumber;
        /// <summary>
        /// Holds raw image bytes and is null unless assigned.
        /// </summary>
        public Byte[] RewardCardImage;
    }
}
