/*
 * Describes one feed with an id, a name, a description and an activation window. Each setter
 * stores the value and then calls OnPropertyChanged with the property's name.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Collection of feeds that widgets can subscribe to.
    /// </summary>
    public class Feed : NotifyChangedProperty
    {
        private long _id;
        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set 
            { 
                _id = value; 
                OnPropertyChanged(nameof(Id));
            }
        }

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get => _name;
            set 
            { 
                _name = value; 
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _description;
        [JsonProperty("description")]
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
        /// The keys activation_Date and deactivation_Date keep a capital D. This differs from the
        /// lowercase date keys used by other classes here.
        /// </summary>
        private System.DateTime _activation_Date;
        [JsonProperty("activation_Date")]
        public DateTime Activation_Date
        {
            get => _activation_Date;
            set 
            { 
                _activation_Date = value; 
                OnPropertyChanged(nameof(Activation_Date));
            }
        }

        /// <summary>
        /// Nullable, unlike Activation_Date. A null here leaves the window open-ended, while an
        /// unset activation date falls back to DateTime.MinValue.
        /// </summary>
        private System.DateTime? _deactivation_Date;
        [JsonProperty("deactivation_Date")]
        public DateTime? Deactivation_Date
        {
            get => _deactivation_Date;
            set 
            { 
                _deactivation_Date = value;
                OnPropertyChanged(nameof(Deactivation_Date));
            }
        }
    }
}
