/*
 * Maps one site record from a third-party onboarding feed to fixed JSON keys. Each setter stores
 * its value and calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Onboarding.ThirdParty { 
    public class Site : NotifyChangedProperty {
        private int? _multiId;
        /// <summary>
        /// SiteId is the only non-nullable field in this class. A payload missing siteId gives 0,
        /// and one with siteId set to null fails deserialization.
        /// </summary>
        private int _siteId;
        private string _companyName;
        private string _externalReference;
        /// <summary>
        /// Nullable, so a site can report no active state. Because nulls are ignored, such a site
        /// writes no active key at all.
        /// </summary>
        private bool? _active;
        private DateTime? _refreshValue;

        [JsonProperty("multiId")]
        public int? MultiId { get { return _multiId; } set { _multiId = value; OnPropertyChanged(nameof(MultiId)); } }

        [JsonProperty("siteId")]
        public int SiteId { get { return _siteId; } set { _siteId = value; OnPropertyChanged(nameof(SiteId)); } }

        /// <summary>
        /// Null company names and external references are skipped. They are left out on output, and
        /// on input a JSON null does not overwrite what the object already holds.
        /// </summary>
        [JsonProperty("companyName", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName { get { return _companyName; } set { _companyName = value; OnPropertyChanged(nameof(CompanyName)); } }

        [JsonProperty("externalReference", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalReference { get { return _externalReference; } set { _externalReference = value; OnPropertyChanged(nameof(ExternalReference)); } }

        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active { get { return _active; } set { _active = value; OnPropertyChanged(nameof(Active)); } }

        /* ----------------------------------------------------------------------
        // Refresh Value for record to match as incoming API Call is a full refresh
        ---------------------------------------------------------------------- */
        [JsonProperty("refreshValue", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? RefreshValue { get { return _refreshValue; } set { _refreshValue = value; OnPropertyChanged(nameof(RefreshValue)); } }
    }
}
