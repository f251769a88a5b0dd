/*
 * A user group implementing IItem. It holds an id, a description, an active flag, a member count,
 * and include and exclude rule lists. Setters store the value and then notify.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Allocation
{
    public class UserGroup : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _description;
        private bool? _active;
        private int? _memberCount;
        /// <summary>
        /// Rules are kept as raw string arrays. Nothing here parses them or checks whether the
        /// include and exclude lists overlap.
        /// </summary>
        private string[] _includeRules;
        private string[] _excludeRules;


        /// <summary>
        /// Only Id lacks null handling, so a group without an id is sent as "id": null, while every
        /// other member drops nulls.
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

        /// <summary>
        /// A null array is dropped on write and skipped on read, so a group with no rules sends
        /// neither key. An empty array is still written as [].
        /// </summary>
        [JsonProperty("includerules", NullValueHandling = NullValueHandling.Ignore)]

        public string[] IncludeRules
        {
            get => _includeRules;
            set
            {
                _includeRules = value;
                OnPropertyChanged(nameof(IncludeRules));
            }
        }

        [JsonProperty("excluderules", NullValueHandling = NullValueHandling.Ignore)]
        public string[] ExcludeRules
        {
            get => _excludeRules;
            set
            {
                _excludeRules = value;
                OnPropertyChanged(nameof(ExcludeRules));
            }
        }
    }
}
