/*
 * Holds one comment attached to an authorisation assignment, with its author's id, creation time
 * and name parts, in properties that call the inherited OnPropertyChanged after each set.
 * Newtonsoft binds the keys given in each JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_AuthorisationAssign_Details_Comments : NotifyChangedProperty 
    {
        #region Variables

        private long _id;
        /// <summary>
        /// Id is a long while AuthorisationAssignId is a decimal, matching the decimal type of the
        /// same id in Get_AuthorisationAssign_Details, so joining on it needs no conversion.
        /// </summary>
        [JsonProperty("id")] public long Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }

        private decimal _authorisationAssignId;
        [JsonProperty("authorisationassignid")] public decimal AuthorisationAssignId
        {
            get { return _authorisationAssignId; }
            set { _authorisationAssignId = value; OnPropertyChanged("AuthorisationAssignId"); }
        }

        private string _comment;
        [JsonProperty("comment")] public string Comment
        {
            get { return _comment; }
            set { _comment = value; OnPropertyChanged("Comment"); }
        }

        private bool _archived;
        /// <summary>
        /// Archived, Create_Id and Create_Date are non-nullable. An absent key leaves false, 0 and
        /// default(DateTime), and a JSON null for any of them makes Newtonsoft throw.
        /// </summary>
        [JsonProperty("archived")] public bool Archived
        {
            get { return _archived; }
            set { _archived = value; OnPropertyChanged("Archived"); }
        }

        private int _create_Id;
        [JsonProperty("create_id")] public int Create_Id
        {
            get { return _create_Id; }
            set { _create_Id = value; OnPropertyChanged("Create_Id"); }
        }

        private System.DateTime _create_Date;
        [JsonProperty("create_date")] public System.DateTime Create_Date
        {
            get { return _create_Date; }
            set { _create_Date = value; OnPropertyChanged("Create_Date"); }
        }

        private string _createFirstname;
        /// <summary>
        /// First name and surname are kept apart, with no combined property as in the sibling
        /// FullName fields. Callers join them and must handle either part being null.
        /// </summary>
        [JsonProperty("createfirstname")] public string CreateFirstname
        {
            get { return _createFirstname; }
            set { _createFirstname = value; OnPropertyChanged("CreateFirstname"); }
        }

        private string _createSurname;
        [JsonProperty("createsurname")] public string CreateSurname
        {
            get { return _createSurname; }
            set { _createSurname = value; OnPropertyChanged("CreateSurname"); }
        }
        #endregion
    }
}
