/*
 * Describes one widget modal template with an id, a title, a description, a configuration URL, an
 * active flag, creator and amender ids, and create and amend dates. Each setter stores the value
 * and then calls OnPropertyChanged with the property's name. No member is computed from another.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables.Campus
{
    /// <summary>
    /// Widget modal used to define modal specific configuration.
    /// </summary>
    public class Template : NotifyChangedProperty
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

        private string _title;
        [JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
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
        /// Stored as a plain string. It is not parsed or checked as a URL here.
        /// </summary>
        private string _configuration_url;
        /// <summary>
        /// URL to a minified page that contains all logic to control the
        /// welcome modal configuration and reporting back the results when collated
        /// </summary>
        [JsonProperty("configuration_url")]
        public string Configuration_Url
        {
            get => _configuration_url;
            set
            {
                _configuration_url = value;
                OnPropertyChanged(nameof(Configuration_Url));
            }
        }

        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Create_Id and Amend_Id are non-nullable longs, so an absent creator or amender reads as
        /// 0 rather than null.
        /// </summary>
        private long _create_id;
        [JsonProperty("create_id")]
        public long Create_Id
        {
            get => _create_id;
            set
            {
                _create_id = value;
                OnPropertyChanged(nameof(Create_Id));
            }
        }

        private long _amend_id;
        [JsonProperty("amend_id")]
        public long Amend_Id
        {
            get => _amend_id;
            set
            {
                _amend_id = value;
                OnPropertyChanged(nameof(Amend_Id));
            }
        }

        /// <summary>
        /// Both dates are non-nullable and read DateTime.MinValue until set. Neither setter stamps
        /// the current time.
        /// </summary>
        private DateTime _create_date;
        [JsonProperty("create_date")]
        public DateTime Create_Date
        {
            get => _create_date;
            set
            {
                _create_date = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }

        private DateTime _amend_date;
        [JsonProperty("amend_date")]
        public DateTime Amend_Date
        {
            get => _amend_date;
            set
            {
                _amend_date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }
    }
}
