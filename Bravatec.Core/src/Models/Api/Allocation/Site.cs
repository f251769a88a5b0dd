/*
 * A site entry implementing IItem with an id, a description, an active flag and a member count.
 * Each setter raises a change notification after storing the value.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class Site : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _description;
        private bool? _active;
        private int? _memberCount;

       /// <summary>
       /// Only Id lacks null handling, so an unsaved site is sent with id: null, while the other
       /// three members drop nulls both ways.
       /// </summary>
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

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// A three-state flag: true, false, or null when the JSON gave no value. A null is left out
        /// when writing.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Nullable, so an unknown member count stays null rather than reading as zero, and a null
        /// count is omitted from written JSON.
        /// </summary>
        [JsonProperty("memberCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? MemberCount
        {
            get => _memberCount;
            set
            {
                _memberCount = value;
                OnPropertyChanged(nameof(MemberCount));
            }
        }
    }
}
