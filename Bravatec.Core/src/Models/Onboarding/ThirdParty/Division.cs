/*
 * Maps one division record from a third-party onboarding feed to fixed JSON keys, with each setter
 * storing its value and calling OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Onboarding.ThirdParty
{
    public class Division : NotifyChangedProperty
    {
        private int? _MultiId;
        private long? _divisionid;
        private string _description;
        /// <summary>
        /// RefreshValue ignores nulls, so a null value is left out of serialized JSON, and a JSON
        /// null on input leaves this field as it was.
        /// </summary>
        private DateTime? _refreshValue;

        [JsonProperty("multiId")]
        public int? MultiId { get { return _MultiId; } set { _MultiId = value; OnPropertyChanged(nameof(MultiId)); } }

        /// <summary>
        /// Serialization writes this key as DivisionId, capitalised unlike the camel-case keys
        /// beside it.
        /// </summary>
        [JsonProperty("DivisionId")]
        public long? DivisionId { get { return _divisionid; } set { _divisionid = value; OnPropertyChanged(nameof(DivisionId)); } }

        [JsonProperty("description")]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged(nameof(Description)); } }

        /* ----------------------------------------------------------------------
        // Refresh Value for record to match as incoming API Call is a full refresh
        ---------------------------------------------------------------------- */
        [JsonProperty("refreshValue", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? RefreshValue { get { return _refreshValue; } set { _refreshValue = value; OnPropertyChanged(nameof(RefreshValue)); } }

    }
}
