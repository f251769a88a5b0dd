/*
 * Holds the short form of an employee that EmployeeDetail extends: first name, surname, site,
 * position and division as text, an external reference and a nullable Active value. It derives
 * from Base rather than NotifyChangedProperty, and each setter stores its field and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class EmployeeSummary : Base
    {
		string _firstname;
		[JsonProperty("firstname")]
		public string Firstname
		{
			get { return _firstname; }
			set
			{
				_firstname = value;
				OnPropertyChanged("Firstname");
			}
		}
		string _surname;
		[JsonProperty("surname")]
		public string Surname
		{
			get { return _surname; }
			set
			{
				_surname = value;
				OnPropertyChanged("Surname");
			}
		}
		string _siteName;
		/// <summary>
		/// SiteName is read and written under the JSON key site, so here the C# name and the wire
		/// name differ.
		/// </summary>
		[JsonProperty("site")]
		public string SiteName
		{
			get { return _siteName; }
			set
			{
				_siteName = value;
				OnPropertyChanged("SiteName");
			}
		}
		string _position;
		[JsonProperty("position")]
		public string Position
		{
			get { return _position; }
			set
			{
				_position = value;
				OnPropertyChanged("Position");
			}
		}
		string _division;
		[JsonProperty("division")]
		public string Division
		{
			get { return _division; }
			set
			{
				_division = value;
				OnPropertyChanged("Division");
			}
		}
		/// <summary>
		/// ExternalReference is distinct from EmployeeDetail's ExternalReference2, and each maps
		/// only to its own key.
		/// </summary>
		string _externalReference;
		[JsonProperty("externalReference")]
		public string ExternalReference
		{
			get { return _externalReference; }
			set
			{
				_externalReference = value;
				OnPropertyChanged("ExternalReference");
			}
		}
        /// <summary>
        /// Active is an int?, not a bool, so whatever integer arrives is kept, and it stays null
        /// when the key is absent or null.
        /// </summary>
        int? _active;
        [JsonProperty("active")]
        public int? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
	}
}
