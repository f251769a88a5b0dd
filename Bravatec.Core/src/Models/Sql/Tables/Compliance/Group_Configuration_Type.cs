/*
 * Holds one group configuration type row, a named and described entry with an active flag. It is
 * exchanged as JSON through Newtonsoft.Json keys and observed through the NotifyChangedProperty
 * base, whose OnPropertyChanged each setter calls right after storing the new value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Bravatec.Core.Models.Sql;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Compliance
{
    public class Group_Configuration_Type : NotifyChangedProperty
    {
        private long _id;
        private String _type;
        private String _description;
        /// <summary>
        /// Unlike the nullable flag on Reaction_Type, this is a plain bool, so an entry read from
        /// JSON without "active" counts as inactive.
        /// </summary>
        private bool _active;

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
        public String Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("active")]
        public bool Active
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
