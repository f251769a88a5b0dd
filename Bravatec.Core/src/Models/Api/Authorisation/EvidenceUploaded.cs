/*
 * Describes one uploaded evidence item by id, description, file name, upload type and creating id,
 * as a change-notifying model mapped by Newtonsoft.Json. Each setter stores the field and then
 * calls the inherited OnPropertyChanged. Members use NullValueHandling.Ignore, so null values are
 * dropped when writing and JSON nulls are skipped when reading.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class EvidenceUploaded : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _description;
        private string _filename;
        private string _uploadType;
        private int _createid;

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


        [JsonProperty("uploadType", NullValueHandling = NullValueHandling.Ignore)]
        public string UploadType
        {
            get => _uploadType;
            set
            {
                _uploadType=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CreateId is an int and can never be null, so it is always written, 0 included. Its key
        /// is the all-lower-case "createid", unlike "createId" in AssignComment, and Newtonsoft
        /// writes each name exactly as given.
        /// </summary>
        [JsonProperty("createid", NullValueHandling = NullValueHandling.Ignore)]
        public int CreateId
        {
            get => _createid;
            set
            {
                _createid=value;
                OnPropertyChanged();
            }
        }

    }
}
