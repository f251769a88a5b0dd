/*
 * Holds one feed row for administration: its name, description, activation window and shared flag,
 * plus the multi id and company name of its origin. Each setter stores the value and calls
 * OnPropertyChanged by name. None of its attributes set NullValueHandling, so nulls are serialized
 * as explicit JSON nulls.
 */
using Newtonsoft.Json;

using System;

namespace Bravatec.Core.Models.Sql.Procedures.Admin { 
    public class Get_Feed : NotifyChangedProperty {
        /* ----------------------------------------------------------------------
        // Field = feed.id
        ---------------------------------------------------------------------- */
        private long _Id;
        /// <summary>
        /// Without a null-handling setting, a JSON null for id, shared or activation_date fails
        /// deserialization, because those types cannot hold null.
        /// </summary>
        [JsonProperty("id")]
        public long Id {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged(nameof(Id)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.name
        ---------------------------------------------------------------------- */
        private string _name;
        [JsonProperty("name")]
        public string Name {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.description
        ---------------------------------------------------------------------- */
        private string _description;
        [JsonProperty("description")]
        public string Description {
            get { return _description; }
            set { _description = value; OnPropertyChanged(nameof(Description)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.activation_date
        ---------------------------------------------------------------------- */
        private DateTime _activation_Date;
        /// <summary>
        /// Activation_Date always holds a date. A row lacking activation_date leaves
        /// DateTime.MinValue here.
        /// </summary>
        [JsonProperty("activation_date")]
        public DateTime Activation_Date {
            get { return _activation_Date; }
            set { _activation_Date = value; OnPropertyChanged(nameof(Activation_Date)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.deactivation_date
        ---------------------------------------------------------------------- */
        private DateTime? _deactivation_Date;
        /// <summary>
        /// Nullable, so a feed with no deactivation date set carries null here and serializes it as
        /// an explicit null.
        /// </summary>
        [JsonProperty("deactivation_date")]
        public DateTime? Deactivation_Date {
            get { return _deactivation_Date; }
            set { _deactivation_Date = value; OnPropertyChanged(nameof(Deactivation_Date)); }
        }

        /* ----------------------------------------------------------------------
        // Field = feed.shared
        ---------------------------------------------------------------------- */
        private bool _shared;
        [JsonProperty("shared")]
        public bool Shared {
            get { return _shared; }
            set { _shared = value; OnPropertyChanged(nameof(Shared)); }
        }

        /// <summary>
        /// Origin_MultiId is int?, whereas Get_Feed_Shared reads its multi id as a long, so
        /// matching values across the two widens this one.
        /// </summary>
        private int? _origin_MultiId;
        [JsonProperty("origin_MultiId")]
        public int? Origin_MultiId {
            get { return _origin_MultiId; }
            set { _origin_MultiId = value; OnPropertyChanged(nameof(Origin_MultiId)); }
        }

        /// <summary>
        /// The key origin_CompanyName differs from origin_Company_Name, which Get_Feed_Shared uses
        /// for a property with the same C# name. JSON cannot be moved between the two models
        /// without remapping.
        /// </summary>
        private string _origin_CompanyName;
        [JsonProperty("origin_CompanyName")]
        public string Origin_CompanyName {
            get { return _origin_CompanyName; }
            set { _origin_CompanyName = value; OnPropertyChanged(nameof(Origin_CompanyName)); }
        }
    }
}
