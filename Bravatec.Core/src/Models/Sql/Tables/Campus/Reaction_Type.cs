/*
 * Holds one reaction type row as a bindable model. Newtonsoft.Json maps each lowercase JSON key to
 * a property, and every setter stores its value and then raises a change notification through the
 * NotifyChangedProperty base, so listeners see each assignment, including those made during
 * deserialization.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Bravatec.Core.Models.Sql;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    public class Reaction_Type : NotifyChangedProperty
    {
        private long _id;
        private String _type;
        private String _description;
        /// <summary>
        /// Nullable, so a JSON null or an absent "active" key leaves this null rather than false.
        /// </summary>
        private bool? _active;

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("type")]
        public String Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        [JsonProperty("description")]
        public String description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("description");
            }
        }

        [JsonProperty("active")]
        public bool? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
