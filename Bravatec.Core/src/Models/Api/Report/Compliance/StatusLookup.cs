/*
 * Maps one compliance status lookup entry to JSON: a row id, a status id and a description. Each
 * setter raises OnPropertyChanged after the assignment.
 */
using Bravatec.Core;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Report.Compliance
{
    public class StatusLookup : NotifyChangedProperty
    {
        private long _id;
        private long _statusid;
        private string _description;

        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Id and StatusId are separate long values. Without per-property default handling, whether
        /// a 0 is written for either follows the serializer settings.
        /// </summary>
        [JsonProperty("statusid")]
        public long StatusId
        {
            get { return _statusid; }
            set
            {
                _statusid = value;
                OnPropertyChanged("StatusId");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }
    }
}
