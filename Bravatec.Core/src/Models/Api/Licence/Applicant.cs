/*
 * Describes the person a licence is for, as a bindable, JSON-mapped object that Licence holds in
 * its Applicant property. Scalar fields sit alongside a nested Address and a list of ContactDetail
 * entries. Each sits behind a setter that stores the value and then passes the property name to
 * OnPropertyChanged. Members at their type default are left out of serialized JSON through
 * DefaultValueHandling.Ignore.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Bravatec.Core.Models.Api.Licence
{
    public class Applicant : NotifyChangedProperty, IItem
    {
        #region "Properties"

        private long? _id;
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Name, FirstName and Surname are stored separately; no code here builds Name from the
        /// other two or keeps them in step.
        /// </summary>
        private string _name;
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _firstname;
        [JsonProperty("firstname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string FirstName
        {
            get { return _firstname; }
            set
            {
                _firstname = value;
                OnPropertyChanged("FirstName");
            }
        }
        private string _surname;
        [JsonProperty("surname", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Surname
        {
            get { return _surname; }
            set
            {
                _surname = value;
                OnPropertyChanged("Surname");
            }
        }
        private string _employeeNumber;
        [JsonProperty("employeeNumber", DefaultValueHandling = DefaultValueHandling.Ignore)]

        public string EmployeeNumber
        {
            get { return _employeeNumber; }
            set
            {
                _employeeNumber = value;
                OnPropertyChanged("EmployeeNumber");
            }
        }
        private string _examName;
        [JsonProperty("examName", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ExamName
        {
            get { return _examName; }
            set
            {
                _examName = value;
                OnPropertyChanged("ExamName");
            }
        }
        /// <summary>
        /// Being a non-nullable bool, false is never serialized, so an inactive applicant goes out
        /// with no active key at all.
        /// </summary>
        private bool _active;
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        /// <summary>
        /// Notification here covers only replacing the Address object; setting Town on the current
        /// Address raises "Town" on that instance but not "Address" on this one.
        /// </summary>
        private Address _address;
        [JsonProperty("address", DefaultValueHandling = DefaultValueHandling.Ignore)]

        public Address Address
        {
            get { return _address; }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        /// <summary>
        /// A null list is omitted from JSON while an empty list is written as []; adding to or
        /// removing from the list does not pass through this setter.
        /// </summary>
        private List<ContactDetail> _contactdetails;
        [JsonProperty("contactdetails", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<ContactDetail> ContactDetails
        {
            get { return _contactdetails; }
            set
            {
                _contactdetails = value;
                OnPropertyChanged("ContactDetails");
            }
        }
        #endregion
    }
}
