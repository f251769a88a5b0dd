/*
 * Holds the options of an appraisal assign request as a Newtonsoft.Json body. Each setter stores
 * its value and then calls OnPropertyChanged with the property's name. The JSON key of each
 * property comes from its JsonProperty attribute, not its C# name. Null nullable and list
 * properties are left out of the output, while the bool and long properties are always written, so
 * their field defaults reach the JSON unless changed.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class AssignProperties : NotifyChangedProperty
    {
        #region private fields and defaults

        /// <summary>
        /// ExcludeIds and HtmlIntro start true, and ActiveCount and RestrictReturn start false; a
        /// bool is never null, so Ignore never drops them and these defaults serialize when nothing
        /// is set.
        /// </summary>
        private bool _excludeIds = true;
        private bool _htmlIntro = true;
        private bool _activeCount = false;
        private bool _restrictReturn = false;
        /// <summary>
        /// Null by default, so the adminOverride key is omitted until a value is given; false is
        /// written, unlike null.
        /// </summary>
        private bool? _adminOverride = null;
        private List<string> _inclusion_Types = null;
        /// <summary>
        /// Each instance gets its own five-element list from this initializer; assigning null
        /// through ExcludeIdsList removes the key from the output.
        /// </summary>
        private List<int> _excludeIdsList = new List<int>() { 389, 1388, 1370, 1369, 1519 };
        private List<ObjectKeyTypeIdList> _linkedTo = null;
        /// <summary>
        /// Defaults to 0, which is still serialized because a long is never null.
        /// </summary>
        private long _multiuserid;

        #endregion

        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public long MultiUserId
        {
            get => _multiuserid;
            // The notification is raised on every assignment, including one that stores the value
            // already held.
            set
            {
                _multiuserid = value;
                OnPropertyChanged(nameof(MultiUserId));
            }
        }

        [JsonProperty("excludeIds", NullValueHandling = NullValueHandling.Ignore)]
        public bool ExcludeIds
        {
            get => _excludeIds;
            set
            {
                _excludeIds = value;
                OnPropertyChanged(nameof(ExcludeIds));
            }
        }

        [JsonProperty("htmlIntro", NullValueHandling = NullValueHandling.Ignore)]
        public bool HtmlIntro
        {
            get => _htmlIntro;
            set
            {
                _htmlIntro = value;
                OnPropertyChanged(nameof(HtmlIntro));
            }
        }

        [JsonProperty("activeCount", NullValueHandling = NullValueHandling.Ignore)]
        public bool ActiveCount
        {
            get => _activeCount;
            set
            {
                _activeCount = value;
                OnPropertyChanged(nameof(ActiveCount));
            }
        }

        [JsonProperty("restrictReturn", NullValueHandling = NullValueHandling.Ignore)]
        public bool RestrictReturn
        {
            get => _restrictReturn;
            set
            {
                _restrictReturn = value;
                OnPropertyChanged(nameof(RestrictReturn));
            }
        }

        [JsonProperty("adminOverride", NullValueHandling = NullValueHandling.Ignore)]
        public bool? AdminOverride
        {
            get => _adminOverride;
            set
            {
                _adminOverride = value;
                OnPropertyChanged(nameof(AdminOverride));
            }
        }

        /// <summary>
        /// These last three keys are styled differently from the camelCase keys above; renaming the
        /// C# property leaves the JSON unchanged, while editing the string changes the key.
        /// </summary>
        [JsonProperty("Inclusion_Types", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> InclusionTypes
        {
            get => _inclusion_Types;
            set
            {
                _inclusion_Types = value;
                OnPropertyChanged(nameof(InclusionTypes));
            }
        }

        [JsonProperty("ExcludeIdsList", NullValueHandling = NullValueHandling.Ignore)]
        public List<int> ExcludeIdsList
        {
            get => _excludeIdsList;
            set
            {
                _excludeIdsList = value;
                OnPropertyChanged(nameof(ExcludeIdsList));
            }
        }

        [JsonProperty("LinkedTo", NullValueHandling = NullValueHandling.Ignore)]
        public List<ObjectKeyTypeIdList> LinkedTo
        {
            get => _linkedTo;
            set
            {
                _linkedTo = value;
                OnPropertyChanged(nameof(LinkedTo));
            }
        }
    }
}
