/*
 * Describes one authorisation entry that sits in a Folder and lists the Resource objects attached
 * to it, as a change-notifying model serialized with Newtonsoft.Json. Its keys are all lower case
 * and use DefaultValueHandling.Ignore, so on writing, any member still at its type's default is
 * left out. That means null for the nullable members, the string and the references, and 0 for
 * NumberOfAllocations. Each setter stores the field and then calls the inherited
 * OnPropertyChanged, with no check for an unchanged value.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class Authorisation : NotifyChangedProperty, IItem
    {
        private long? _id;
        /// <summary>
        /// _parent holds the whole containing Folder object rather than an id, so an authorisation
        /// read from JSON carries whatever folder fields the payload nested under "parent".
        /// </summary>
        private Folder _parent;
        private string _name;
        private int? _displayorder;
        private string _allowComments;
        private bool? _showNAOption;
        private bool? _managerSignOff;
        private bool? _employeeSignoff;
        private bool? _managerEvidenceRequired;
        private bool? _employeeevidencerequired;
        private int? _renewalFrequencyDays;
        private bool? _active;
        private List<Resource> _resources;
        private int _numberofAllocations;


        /// <summary>
        /// An Id left null omits the "id" key entirely.
        /// </summary>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("parent", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Folder Parent
        {
            get => _parent;
            set
            {
                _parent=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name=value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Because DisplayOrder is nullable, its default is null rather than 0, so a display order
        /// of 0 is still written and only null is omitted. The same holds for RenewalFrequencyDays.
        /// </summary>
        [JsonProperty("displayorder", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? DisplayOrder
        {
            get => _displayorder;
            set
            {
                _displayorder=value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// AllowComments is typed as a string, so whatever text the API sends is kept as it is;
        /// only null is omitted when writing.
        /// </summary>
        [JsonProperty("allowcomments", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AllowComments
        {
            get => _allowComments;
            set
            {
                _allowComments=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The N/A, sign-off, evidence and active flags are bool? rather than bool. Since the
        /// default of bool? is null, an explicit false is still written, as in "managersignoff":
        /// false, and only an unset flag is omitted.
        /// </summary>
        [JsonProperty("shownaoption", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? ShowNAOption
        {
            get => _showNAOption;
            set
            {
                _showNAOption=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("managersignoff", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? ManagerSignOff
        {
            get => _managerSignOff;
            set
            {
                _managerSignOff=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("employeesignoff", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? EmployeeSignOff
        {
            get => _employeeSignoff;
            set
            {
                _employeeSignoff=value;
                OnPropertyChanged();
            }
        }


        [JsonProperty("managerevidencerequired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? ManagerEvidenceRequired
        {
            get => _managerEvidenceRequired;
            set
            {
                _managerEvidenceRequired=value;
                OnPropertyChanged();
            }
        }


        [JsonProperty("employeeevidencerequired", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? EmployeeEvidenceRequired
        {
            get => _employeeevidencerequired;
            set
            {
                _employeeevidencerequired=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("renewalfrequencydays", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? RenewalFrequencyDays
        {
            get => _renewalFrequencyDays;
            set
            {
                _renewalFrequencyDays=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get => _active;
            set
            {
                _active=value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// Resources is replaced only as a whole list; adding or removing items in the existing
        /// list does not pass through the setter, so OnPropertyChanged is not called for such
        /// edits. A null list is omitted on writing, while an empty list is still written as [].
        /// </summary>
        [JsonProperty("resources", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Resource> Resources
        {
            get => _resources;
            set
            {
                _resources=value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// NumberOfAllocations is a plain int, so a count of 0 equals its default and is left out
        /// when writing. A reader of that JSON sees no key rather than 0, and an object read from
        /// it keeps the field at 0.
        /// </summary>
        [JsonProperty("numberofallocations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int NumberOfAllocations
        {
            get => _numberofAllocations;
            set
            {
                _numberofAllocations=value;
                OnPropertyChanged();
            }
        }



    }
}
