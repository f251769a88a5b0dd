/*
 * Holds one linked resource as a change-notifying model mapped by Newtonsoft.Json with
 * NullValueHandling.Ignore. It carries an id, a viewed flag, a file name, a description and a type
 * string. Each setter stores the field and then calls the inherited OnPropertyChanged.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class LinkedResource : NotifyChangedProperty, IItem
    {
        private long? _id;
        private bool _viewed;
        private string _filename;
        private string _description;
        private string _type;


        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Viewed is a plain bool, so it is always written, false included. On reading, a JSON null
        /// for it is skipped and the current value is kept.
        /// </summary>
        [JsonProperty("viewed", NullValueHandling = NullValueHandling.Ignore)]
        public bool Viewed
        {
            get => _viewed;
            set
            {
                _viewed=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("filename", NullValueHandling = NullValueHandling.Ignore)]
        public string Filename
        {
            get => _filename;
            set
            {
                _filename=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get => _description;
            set
            {
                _description=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Type is kept as free text; nothing here limits which values it may take, and only null
        /// is omitted on writing.
        /// </summary>
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type
        {
            get => _type;
            set
            {
                _type=value;
                OnPropertyChanged();
            }
        }

    }
}
