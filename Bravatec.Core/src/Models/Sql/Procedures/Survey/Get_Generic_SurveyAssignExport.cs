/*
 * Export row that extends Generic_SurveyAssign with a user id, first name, surname, external
 * reference, position, division, site and an active value, so one object carries both the
 * assignment columns from the base and the person columns added here. Each setter stores its value
 * and then calls OnPropertyChanged with the property name.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Survey
{
    public class Get_Generic_SurveyAssignExport : Generic_SurveyAssign
    {
        #region Variables
        private long _multiId; 
        private string _First_Name; 
        private string _surname; 
        private string _externalReference; 
        private string _position; 
        private string _division; 
        private string _sitename; 
        /// <summary>
        /// The only field here without a leading underscore; the User_Active property wraps it.
        /// </summary>
        private int? user_active;
        #endregion

        #region Properties

        /// <summary>
        /// The key is "_multiId", with a leading underscore, and input must use that exact name to
        /// bind.
        /// </summary>
        [JsonProperty("_multiId")]
        public long MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        /// <summary>
        /// The key "first_name" has an underscore, unlike the "firstname" used by
        /// Get_ResourcesExport and Get_Single.
        /// </summary>
        [JsonProperty("first_name")]
        public string FirstName
        {
            get => _First_Name;
            set
            {
                _First_Name = value;
                OnPropertyChanged("FirstName");
            }
        }

        [JsonProperty("surname")]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }

        [JsonProperty("externalreference")]
        public string ExternalReference
        {
            get => _externalReference;
            set
            {
                _externalReference = value;
                OnPropertyChanged("ExternalReference");
            }
        }

        [JsonProperty("position")]
        public string Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        [JsonProperty("division")]
        public string Division
        {
            get => _division;
            set
            {
                _division = value;
                OnPropertyChanged("Division");
            }
        }

        [JsonProperty("sitename")]
        public string SiteName
        {
            get => _sitename;
            set
            {
                _sitename = value;
                OnPropertyChanged("SiteName");
            }
        }

        /// <summary>
        /// int?, so a null active value stays null; the key matches the field name.
        /// </summary>
        [JsonProperty("user_active")]
        public int? User_Active
        {
            get =>  user_active;
            set
            {
                user_active =  value;
                OnPropertyChanged("User_Active");
            }
        }

        #endregion
    }
}
