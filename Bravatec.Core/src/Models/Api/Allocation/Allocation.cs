/*
 * An allocation entry implementing IItem. It holds an optional id, an employee string and id, and
 * a creation time, and notifies on every set.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class Allocation : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _employee;
        private long? _employeeid;
        private DateTime? _createdate;

        [JsonProperty("id")]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Employee is the only member here that drops nulls: a null is left out when writing and
        /// skipped when reading. The other nullable members are written as JSON null.
        /// </summary>
        [JsonProperty("employee", NullValueHandling = NullValueHandling.Ignore)]
        public string Employee
        {
            get => _employee;
            set
            {
                _employee = value;
                OnPropertyChanged(nameof(Employee));
            }
        }

        [JsonProperty("employeeid")]
        public long? EmployeeId
        {
            get => _employeeid;
            set
            {
                _employeeid = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }

        /// <summary>
        /// Nullable DateTime, so an absent or null createdate stays null instead of becoming
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("createdate")]
        public DateTime? CreateDate
        {
            get => _createdate;
            set
            {
                _createdate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }
    }
}
