/*
 * Maps one assignment entry from JSON, using the lowercase keys given by JsonProperty, onto
 * nullable ids, the employee's names and User.Company and User.Position objects. It implements
 * IItem, so it can sit in a List<IItem> such as Resultset.Items next to other item types.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.News
{
    /// <summary>
    /// An employee a news item is assigned to (/v2/news/{id}/assignments), as listed for tagging
    /// in comments.
    /// </summary>
    public class Assignment : NotifyChangedProperty, IItem
    {
        /// <summary>
        /// The ids are nullable, so a JSON null or a missing key leaves null rather than zero. Each
        /// setter passes a literal name to OnPropertyChanged, so renaming a property needs that
        /// string changed as well.
        /// </summary>
        private long? _id;
        [JsonProperty("id")]
        public long? Id { get { return _id; } set { _id = value; OnPropertyChanged("Id"); } }

        private long? _employeeid;
        [JsonProperty("employeeid")]
        public long? EmployeeId { get { return _employeeid; } set { _employeeid = value; OnPropertyChanged("EmployeeId"); } }

        private string _firstname;
        [JsonProperty("firstname")]
        public string Firstname { get { return _firstname; } set { _firstname = value; OnPropertyChanged("Firstname"); } }

        private string _surname;
        [JsonProperty("surname")]
        public string Surname { get { return _surname; } set { _surname = value; OnPropertyChanged("Surname"); } }

        /// <summary>
        /// The site and position arrive as nested JSON objects and are deserialised into their own
        /// types.
        /// </summary>
        private User.Company _employeesite;
        [JsonProperty("employeesite")]
        public User.Company EmployeeSite { get { return _employeesite; } set { _employeesite = value; OnPropertyChanged("EmployeeSite"); } }

        private User.Position _employeeposition;
        [JsonProperty("employeeposition")]
        public User.Position EmployeePosition { get { return _employeeposition; } set { _employeeposition = value; OnPropertyChanged("EmployeePosition"); } }
    }
}
