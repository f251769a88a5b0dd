/*
 * Holds one authorisation-assignment record in fields behind properties. Each setter stores the
 * new value and then passes the property's name to the inherited OnPropertyChanged.
 * Newtonsoft.Json maps each property to the lower-case key named in its JsonProperty attribute,
 * both when reading and when writing JSON. The three ids at the top are non-nullable decimals,
 * while the dates, the approver id and most other values are nullable, so a JSON null only binds
 * to the nullable ones.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_AuthorisationAssign_Details : NotifyChangedProperty 
    {
        #region Variables

        private decimal _authorisationAssignId;
        /// <summary>
        /// Non-nullable decimal: a missing key leaves it at 0m, while an explicit JSON null makes
        /// Newtonsoft throw during deserialisation, since no NullValueHandling setting is given
        /// here.
        /// </summary>
        [JsonProperty("authorisationassignid")] public decimal AuthorisationAssignId
        {
            get { return _authorisationAssignId; }
            // The setter notifies on every assignment with no equality check, so writing the same
            // value again still calls OnPropertyChanged. The string passed must be kept equal to
            // the property name if the property is renamed.
            set { _authorisationAssignId = value; OnPropertyChanged("AuthorisationAssignId"); }
        }

        private decimal _authorisationId;
        [JsonProperty("authorisationid")] public decimal AuthorisationId
        {
            get { return _authorisationId; }
            set { _authorisationId = value; OnPropertyChanged("AuthorisationId"); }
        }

        private decimal _multiUserId;
        [JsonProperty("multiuserid")] public decimal MultiUserId
        {
            get { return _multiUserId; }
            set { _multiUserId = value; OnPropertyChanged("MultiUserId"); }
        }

        private System.DateTime? _selfAuthDate;
        [JsonProperty("selfauthdate")] public System.DateTime? SelfAuthDate
        {
            get { return _selfAuthDate; }
            set { _selfAuthDate = value; OnPropertyChanged("SelfAuthDate"); }
        }

        private decimal? _authorisedById;
        /// <summary>
        /// Nullable, unlike the decimal ids above, so an absent or null approver id stays null and
        /// is distinct from 0; test HasValue rather than comparing with 0.
        /// </summary>
        [JsonProperty("authorisedbyid")] public decimal? AuthorisedById
        {
            get { return _authorisedById; }
            set { _authorisedById = value; OnPropertyChanged("AuthorisedById"); }
        }

        private System.DateTime? _authorisedDate;
        [JsonProperty("authoriseddate")] public System.DateTime? AuthorisedDate
        {
            get { return _authorisedDate; }
            set { _authorisedDate = value; OnPropertyChanged("AuthorisedDate"); }
        }

        private string _comments;
        [JsonProperty("comments")] public string Comments
        {
            get { return _comments; }
            set { _comments = value; OnPropertyChanged("Comments"); }
        }

        private int? _commentId;
        /// <summary>
        /// CommentId and ManagerMultiUserId are int? while the other ids in this class are decimal.
        /// Comparing ManagerMultiUserId with MultiUserId widens the int to decimal, and a null
        /// manager id makes == yield false.
        /// </summary>
        [JsonProperty("commentid")] public int? CommentId
        {
            get { return _commentId; }
            set { _commentId = value; OnPropertyChanged("CommentId"); }
        }

        private System.DateTime? _commentDate;
        [JsonProperty("commentdate")] public System.DateTime? CommentDate
        {
            get { return _commentDate; }
            set { _commentDate = value; OnPropertyChanged("CommentDate"); }
        }

        private string _employeeComments;
        [JsonProperty("employeecomments")] public string EmployeeComments
        {
            get { return _employeeComments; }
            set { _employeeComments = value; OnPropertyChanged("EmployeeComments"); }
        }

        private int? _managerMultiUserId;
        [JsonProperty("managermultiuserid")] public int? ManagerMultiUserId
        {
            get { return _managerMultiUserId; }
            set { _managerMultiUserId = value; OnPropertyChanged("ManagerMultiUserId"); }
        }

        private int? _nA;
        /// <summary>
        /// Kept as int?, not bool, so a lifted test such as NA == 1 is false both for 0 and for
        /// null. NADate is a separate property and is not set from this one by this class.
        /// </summary>
        [JsonProperty("na")] public int? NA
        {
            get { return _nA; }
            set { _nA = value; OnPropertyChanged("NA"); }
        }

        private bool? _archived;
        /// <summary>
        /// Being bool?, three states survive deserialisation: true, false, and null when the key is
        /// null or absent.
        /// </summary>
        [JsonProperty("archived")] public bool? Archived
        {
            get { return _archived; }
            set { _archived = value; OnPropertyChanged("Archived"); }
        }

        private System.DateTime? _nADate;
        [JsonProperty("nadate")] public System.DateTime? NADate
        {
            get { return _nADate; }
            set { _nADate = value; OnPropertyChanged("NADate"); }
        }

        private string _fullName;
        /// <summary>
        /// FullName, AuthorisedByFullName and ManagerFullName are plain strings filled only from
        /// JSON or by callers; nothing in this class derives them from the matching ids.
        /// </summary>
        [JsonProperty("fullname")] public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; OnPropertyChanged("FullName"); }
        }

        private string _authorisedByFullName;
        [JsonProperty("authorisedbyfullname")] public string AuthorisedByFullName
        {
            get { return _authorisedByFullName; }
            set { _authorisedByFullName = value; OnPropertyChanged("AuthorisedByFullName"); }
        }

        private string _managerFullName;
        [JsonProperty("managerfullname")] public string ManagerFullName
        {
            get { return _managerFullName; }
            set { _managerFullName = value; OnPropertyChanged("ManagerFullName"); }
        }
        #endregion

    }
}
