/*
 * Maps one position record from a third-party onboarding feed to fixed JSON keys, with each setter
 * storing its value and calling OnPropertyChanged by name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Onboarding.ThirdParty { 
    public class Position : NotifyChangedProperty {
        private int? _MultiId;
        private long? _positionid;
        private string _description;
        /// <summary>
        /// A plain bool, so a payload without activeCompanyPosition yields false rather than an
        /// unknown state, and a JSON null fails deserialization.
        /// </summary>
        private bool _activeCompanyPosition;
        /// <summary>
        /// RefreshValue ignores nulls, so an unset value is omitted when serializing and a JSON
        /// null leaves the current value in place.
        /// </summary>
        private DateTime? _refreshValue;

        [JsonProperty("multiId")]
        public int? MultiId { get { return _MultiId; } set { _MultiId = value; OnPropertyChanged(nameof(MultiId)); } }

        [JsonProperty("positionid")]
        public long? PositionId { get { return _positionid; } set { _positionid = value; OnPropertyChanged(nameof(PositionId)); } }

        [JsonProperty("description")]
        public string Description { get { return _description; } set { _description = value; OnPropertyChanged(nameof(Description)); } }

        [JsonProperty("activeCompanyPosition")]
        public bool ActiveCompanyPosition { get { return _activeCompanyPosition; } set { _activeCompanyPosition = value; OnPropertyChanged(nameof(ActiveCompanyPosition)); } }

        /* ----------------------------------------------------------------------
        // Refresh Value for record to match as incoming API Call is a full refresh
        ---------------------------------------------------------------------- */
        [JsonProperty("refreshValue", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? RefreshValue { get { return _refreshValue; } set { _refreshValue = value; OnPropertyChanged(nameof(RefreshValue)); } }

    }
}
