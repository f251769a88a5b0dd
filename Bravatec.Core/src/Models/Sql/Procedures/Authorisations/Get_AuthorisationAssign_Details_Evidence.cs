/*
 * Holds one evidence document record, pairing a document's id, type, file name and upload details
 * with the person and assignment it belongs to. Its setters call the inherited OnPropertyChanged,
 * and Newtonsoft reads and writes the lower-case keys set by JsonProperty.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_AuthorisationAssign_Details_Evidence : NotifyChangedProperty 
    {
        #region Variables

        private int _documentId;
        /// <summary>
        /// Ids here are int, except AuthorisationAssignId, which is long.
        /// Get_AuthorisationAssign_Details stores that id and MultiUserId as decimal, so matching
        /// rows widens both sides to decimal; for example, long 42 equals 42m.
        /// </summary>
        [JsonProperty("documentid")] public int DocumentId
        {
            get { return _documentId; }
            set { _documentId = value; OnPropertyChanged("DocumentId"); }
        }

        private int _multiUserId;
        [JsonProperty("multiuserid")] public int MultiUserId
        {
            get { return _multiUserId; }
            set { _multiUserId = value; OnPropertyChanged("MultiUserId"); }
        }

        private string _documentType;
        [JsonProperty("documenttype")] public string DocumentType
        {
            get { return _documentType; }
            set { _documentType = value; OnPropertyChanged("DocumentType"); }
        }

        private string _fileName;
        [JsonProperty("filename")] public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; OnPropertyChanged("FileName"); }
        }

        private int? _defaultDocument;
        /// <summary>
        /// An int?, not a bool, so a lifted test like DefaultDocument == 1 is false for null as
        /// well as for 0.
        /// </summary>
        [JsonProperty("defaultdocument")] public int? DefaultDocument
        {
            get { return _defaultDocument; }
            set { _defaultDocument = value; OnPropertyChanged("DefaultDocument"); }
        }

        private System.DateTime? _uploadDate;
        [JsonProperty("uploaddate")] public System.DateTime? UploadDate
        {
            get { return _uploadDate; }
            set { _uploadDate = value; OnPropertyChanged("UploadDate"); }
        }

        private int? _createId;
        [JsonProperty("createid")] public int? CreateId
        {
            get { return _createId; }
            set { _createId = value; OnPropertyChanged("CreateId"); }
        }

        private int _itemId;
        /// <summary>
        /// ItemId and Active are non-nullable ints, unlike the int? Active in the other classes of
        /// this namespace. An absent key gives 0, and a JSON null makes Newtonsoft throw.
        /// </summary>
        [JsonProperty("itemid")] public int ItemId
        {
            get { return _itemId; }
            set { _itemId = value; OnPropertyChanged("ItemId"); }
        }

        private int _active;
        [JsonProperty("active")] public int Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }

        private string _fullName;
        /// <summary>
        /// FullName and CreateFullName are held as given; the class does not relate them to
        /// MultiUserId or CreateId.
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

        private long _authorisationAssignId;
        [JsonProperty("authorisationassignid")] public long AuthorisationAssignId
        {
            get { return _authorisationAssignId; }
            set { _authorisationAssignId = value; OnPropertyChanged("AuthorisationAssignId"); }
        }
        #endregion

    }
}
