using Bravatec.Core.Models.Api.User;
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Appraisal
{
    /// <summary>
    /// Employee Model that is used to send data and or receive data from the API
    /// </summary>
    public class Employee : NotifyChangedProperty, Interfaces.Api.IItem
    {
        #region Private Property
        /// <summary>
        /// Private Varibale that holds the ID for the Employee
        /// when not created is null
        /// </summary>
        private long? _id;
        private string _firstname;
        /// <summary>
        /// Private Variable holding the Surname for the employee
        /// </summary>
        private string _surname;
        private int _appraisalassigncount;
        private Multi _site;
        private Position _position;
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets and sets the unique Id of the item
        /// null value is not created.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get => _id.HasValue ? _id : null;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        /// <summary>
        /// Set always notifies, even when the new name equals the old one.
        /// </summary>
        [JsonProperty("firstname")]
        public string Firstname { get => _firstname; set
            {
                _firstname = value;
                OnPropertyChanged(nameof(Firstname));
            }
        }
        /// <summary>
        /// Gets or Sets the Employees Surname
        /// </summary>
        [JsonProperty("surname")]
        public string Surname
        {
            get => _surname;
            set
            {
                _surname = value;
                OnPropertyChanged(nameof(Surname));
            }
        }
        /// <summary>
        /// Absent from JSON this stays 0; a JSON null here fails deserialization because the type
        /// is not nullable.
        /// </summary>
        [JsonProperty("appraisalassigncount")]
        public int AppraisalAssignCount
        {
            get => _appraisalassigncount;
            set
            {
                _appraisalassigncount = value;
                OnPropertyChanged(nameof(AppraisalAssignCount));
            }
        }

        /// <summary>
        /// Only assigning a new Multi raises Site; changes made inside the existing object do not
        /// notify through Employee.
        /// </summary>
        [JsonProperty("site")]
        public Multi Site
        {
            get => _site;
            set
            {
                _site = value;
                OnPropertyChanged(nameof(Site));
            }
        }

        /// <summary>
        /// Same as Site: in-place edits to Position raise nothing on Employee.
        /// </summary>
        [JsonProperty("position")]
        public Position Position
        {
            get => _position;
            set
            {
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
        }
        #endregion
    }
}
