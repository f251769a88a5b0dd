/*
 * Carries one authorisation-assignment result row: it extends AuthorisationAssign with comment
 * settings and counts, evidence flags, document and evidence indicators, an active value, the
 * owning group's id and name, breadcrumb text and a status. Each property is read from and written
 * to JSON under the key in its JsonProperty attribute, and that key, not the property name, is
 * what binds. Every setter stores the value first and then calls OnPropertyChanged with the
 * property's own name, so a listener that reads the property back sees the new value. No setter
 * compares the old and new values, so assigning the same value again still notifies.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    /// <summary>
    /// Inherits AuthorisationAssign, so one object holds the columns declared there together with
    /// the ones added here; the OnPropertyChanged calls below must be reachable through that base.
    /// </summary>
    public class Get_Authorisation_Assign : AuthorisationAssign
    {
        #region Variables

        /// <summary>
        /// Nullable, so a JSON null or a row with no value stays null rather than becoming 0.
        /// </summary>
        private int? _allowcomments;
        private int? _number_of_User_Comments; 
        private int? _number_of_Manager_Comments; 
        private bool _employee_Evidence_Required; 
        private bool _manager_Evidence_Required; 
        private int _has_documents; 
        private int _has_evidence;
        private int? _active;
        private decimal? _authorisationgroupid;
        private string _authorisationgroup;
        private string _breadcrumnb;
        private string _status;

        #endregion

        #region Properties

        [JsonProperty("allowcomments")]
        public int? AllowComments
        {
            get => _allowcomments;
            set
            {
                _allowcomments = value;
                OnPropertyChanged("AllowComments");
            }
        }

        /// <summary>
        /// With NullValueHandling.Ignore, a JSON null is skipped on reading and the property keeps
        /// what it held; on writing, a null count is left out of the output rather than written as
        /// null.
        /// </summary>
        [JsonProperty("number_of_User_Comments", NullValueHandling = NullValueHandling.Ignore)]
        public int? Number_Of_User_Comments
        {
            get => _number_of_User_Comments;
            set
            {
                _number_of_User_Comments = value;
                OnPropertyChanged("Number_Of_User_Comments");
            }
        }

        [JsonProperty("number_of_Manager_Comments", NullValueHandling = NullValueHandling.Ignore)]
        public int? Number_Of_Manager_Comments
        {
            get => _number_of_Manager_Comments;
            set
            {
                _number_of_Manager_Comments = value;
                OnPropertyChanged("Number_Of_Manager_Comments");
            }
        }

        /// <summary>
        /// A plain bool under NullValueHandling.Ignore: a JSON null is skipped, so a new object
        /// stays false, and on writing a bool is never null, so the key is always emitted.
        /// </summary>
        [JsonProperty("employee_Evidence_Required", NullValueHandling = NullValueHandling.Ignore)]
        public bool Employee_Evidence_Required
        {
            get => _employee_Evidence_Required;
            set
            {
                _employee_Evidence_Required = value;
                OnPropertyChanged("Employee_Evidence_Required");
            }
        }

        [JsonProperty("manager_Evidence_Required", NullValueHandling = NullValueHandling.Ignore)]
        public bool Manager_Evidence_Required
        {
            get => _manager_Evidence_Required;
            set
            {
                _manager_Evidence_Required = value;
                OnPropertyChanged("Manager_Evidence_Required");
            }
        }

        /// <summary>
        /// An int rather than a bool; with no NullValueHandling here, the serializer settings
        /// decide what a JSON null does to this non-nullable value.
        /// </summary>
        [JsonProperty("has_documents")]
        public int Has_Documents
        {
            get => _has_documents;
            set
            {
                _has_documents = value;
                OnPropertyChanged("Has_Documents");
            }
        }

        [JsonProperty("has_evidence")]
        public int Has_Evidence
        {
            get => _has_evidence;
            set
            {
                _has_evidence = value;
                OnPropertyChanged("Has_Evidence");
            }
        }

        /// <summary>
        /// int? rather than bool, so null, 0 and other numbers are all separate states that callers
        /// must handle.
        /// </summary>
        [JsonProperty("active")]
        public int? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }

        /// <summary>
        /// A decimal? here, while Get_Authorisation_Groups holds AuthorisationGroupId as a long;
        /// moving a value between the two needs an explicit conversion.
        /// </summary>
        [JsonProperty("authorisationgroupid")]
        public decimal? AuthorisationGroupId
        {
            get => _authorisationgroupid;
            set
            {
                _authorisationgroupid = value;
                OnPropertyChanged("AuthorisationGroupId");
            }
        }

        [JsonProperty("authorisationgroup")]
        public string AuthorisationGroup
        {
            get => _authorisationgroup;
            set
            {
                _authorisationgroup = value;
                OnPropertyChanged("AuthorisationGroup");
            }
        }

        /// <summary>
        /// The key is "breadcrumnb" while the property and its notification use "Breadcrumb";
        /// renaming the property leaves the JSON unchanged, but changing the key stops the value
        /// from binding.
        /// </summary>
        [JsonProperty("breadcrumnb")]
        public string Breadcrumb
        {
            get => _breadcrumnb;
            set
            {
                _breadcrumnb = value;
                OnPropertyChanged("Breadcrumb");
            }
        }

        [JsonProperty("status")]
        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        #endregion
    }
}
