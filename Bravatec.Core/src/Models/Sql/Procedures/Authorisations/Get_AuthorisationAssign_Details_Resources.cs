/*
 * Holds one resource record linked to an authorisation, with file, category, ordering and audit
 * details. Its properties pass their own names to the inherited OnPropertyChanged after storing
 * each value, and JsonProperty fixes the lower-case keys Newtonsoft uses. The audit fields mix
 * nullable and non-nullable types, so whether a JSON null binds depends on the property.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_AuthorisationAssign_Details_Resources : NotifyChangedProperty 
    {
        #region Variables

        private int _authorisationId;
        /// <summary>
        /// An int here but a decimal in Get_AuthorisationAssign_Details and
        /// Get_AuthorisationAssign_Details_Auths. Comparisons widen the int to decimal, so 7
        /// matches 7m.
        /// </summary>
        [JsonProperty("authorisationid")] public int AuthorisationId
        {
            get { return _authorisationId; }
            set { _authorisationId = value; OnPropertyChanged("AuthorisationId"); }
        }

        private decimal _resourceId;
        /// <summary>
        /// ResourceId is decimal while every other id in this class is int or int?, so mixing it
        /// with them needs an explicit cast to go from decimal to int.
        /// </summary>
        [JsonProperty("resourceid")] public decimal ResourceId
        {
            get { return _resourceId; }
            set { _resourceId = value; OnPropertyChanged("ResourceId"); }
        }

        private string _resourceType;
        [JsonProperty("resourcetype")] public string ResourceType
        {
            get { return _resourceType; }
            set { _resourceType = value; OnPropertyChanged("ResourceType"); }
        }

        private string _fileName;
        [JsonProperty("filename")] public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        private string _description;
        [JsonProperty("description")] public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        private int? _active;
        [JsonProperty("active")] public int? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private int? _resourceCategoryId;
        /// <summary>
        /// The category id and category name are stored side by side; nothing here keeps the name
        /// in step with the id when either is set.
        /// </summary>
        [JsonProperty("resourcecategoryid")] public int? ResourceCategoryId
        {
            get { return _resourceCategoryId; }
            set { _resourceCategoryId = value; OnPropertyChanged("ResourceCategoryId"); }
        }

        private string _resourceCategory;
        [JsonProperty("resourcecategory")] public string ResourceCategory
        {
            get { return _resourceCategory; }
            set { _resourceCategory = value; OnPropertyChanged("ResourceCategory"); }
        }

        private int? _displayOrder;
        /// <summary>
        /// Nullable, so sorting by it with the default comparer puts null before every number.
        /// </summary>
        [JsonProperty("displayorder")] public int? DisplayOrder
        {
            get { return _displayOrder; }
            set { _displayOrder = value; OnPropertyChanged("DisplayOrder"); }
        }

        private System.DateTime? _createDate;
        /// <summary>
        /// CreateId is a non-nullable int while CreateDate, AmendDate and AmendId are nullable. A
        /// JSON null for CreateId throws under Newtonsoft's default settings, but the same null for
        /// the others just leaves them null.
        /// </summary>
        [JsonProperty("createdate")] public System.DateTime? CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; OnPropertyChanged("CreateDate"); }
        }

        private int _createId;
        [JsonProperty("createid")] public int CreateId
        {
            get { return _createId; }
            set { _createId = value; OnPropertyChanged("CreateId"); }
        }

        private System.DateTime? _amendDate;
        [JsonProperty("amenddate")] public System.DateTime? AmendDate
        {
            get { return _amendDate; }
            set { _amendDate = value; OnPropertyChanged("AmendDate"); }
        }

        private int? _amendId;
        [JsonProperty("amendid")] public int? AmendId
        {
            get { return _amendId; }
            set { _amendId = value; OnPropertyChanged("AmendId"); }
        }

        private int _resourceViewed;
        /// <summary>
        /// Non-nullable int: a missing key reads as 0, the same as an explicit 0, so the two cases
        /// cannot be told apart after deserialisation.
        /// </summary>
        [JsonProperty("resourceviewed")] public int ResourceViewed
        {
            get { return _resourceViewed; }
            set { _resourceViewed = value; OnPropertyChanged("ResourceViewed"); }
        }

        private string _fullName;
        /// <summary>
        /// Plain strings held as given; nothing here derives them from CreateId.
        /// </summary>
        [JsonProperty("fullname")] public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; OnPropertyChanged("FullName"); }
        }

        private string _createFullName;
        [JsonProperty("createfullname")] public string CreateFullName
        {
            get { return _createFullName; }
            set { _createFullName = value; OnPropertyChanged("CreateFullName"); }
        }
        #endregion

    }
}
