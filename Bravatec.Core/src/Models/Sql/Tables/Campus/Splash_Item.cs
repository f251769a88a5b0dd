/*
 * Holds one splash item row for JSON exchange and data binding. Each property pairs a backing
 * field with a JsonProperty key, and its setter writes the field before calling OnPropertyChanged
 * with the property's name, so a handler that reads the property already sees the new value.
 * Setters do not compare old and new values, so assigning the same value again still raises a
 * notification.
 */
using Bravatec.Core.Models.Sql;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    public class Splash_Item : NotifyChangedProperty
    {
        private long _id;
        private String _title;
        private String _description;
        /// <summary>
        /// Kept as raw text, so the serializer writes it as one escaped JSON string rather than a
        /// nested object, and this class never parses it.
        /// </summary>
        private String _configuration_json;
        private int _multiid;
        /// <summary>
        /// Non-nullable DateTime fields stay at DateTime.MinValue when their keys are missing from
        /// the JSON.
        /// </summary>
        private DateTime _create_date;
        private DateTime _amend_date;
        private long _amend_id;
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

        [JsonProperty("title")]
        public String Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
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

        [JsonProperty("configuration_json")]
        public String Configuration_Json
        {
            get => _configuration_json;
            set
            {
                _configuration_json = value;
                // The compiler does not check these name strings, so renaming a property without
                // updating its string leaves listeners watching a name that never changes.
                OnPropertyChanged("Configuration_Json");
            }
        }

        [JsonProperty("multiid")]
        public int MultiId
        {
            get => _multiid;
            set
            {
                _multiid = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("create_date")]
        public DateTime Create_Date
        {
            get => _create_date;
            set
            {
                _create_date = value;
                OnPropertyChanged("Create_Date");
            }
        }

        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get => _amend_date;
            set
            {
                _amend_date = value;
                OnPropertyChanged("Amend_Date");
            }
        }

        [JsonProperty("amend_id")]
        public long Amend_Id
        {
            get => _amend_id;
            set
            {
                _amend_id = value;
                OnPropertyChanged("Amend_Id");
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
