/*
 * Describes one uploaded evidence file as an IItem: id, description, file name, upload type, and
 * who created it and when. The backing fields are declared together at the top, and each property
 * pairs one of them with a JsonProperty key and a setter that stores the value and then calls
 * OnPropertyChanged with the property name. Every key uses NullValueHandling.Ignore, so nulls are
 * dropped on write and skipped on read.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Modules
{
    public class EvidenceUploaded : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _description;
        private string _filename;
        private string _uploadType;
        private int _createid;
        private DateTime? _createdate;
        private string _createby;

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        [JsonProperty("filename", NullValueHandling = NullValueHandling.Ignore)]
        public string Filename
        {
            get { return _filename; }
            set
            {
                _filename = value;
                OnPropertyChanged("Filename");
            }
        }

        /// <summary>
        /// UploadType is free text rather than an enum, so any string the JSON supplies is kept as
        /// it is.
        /// </summary>
        [JsonProperty("uploadType", NullValueHandling = NullValueHandling.Ignore)]
        public string UploadType
        {
            get { return _uploadType; }
            set
            {
                _uploadType = value;
                OnPropertyChanged("UploadType");
            }
        }

        /// <summary>
        /// An int rather than a nullable, so Ignore never drops it on write and a missing or null
        /// "createid" leaves 0; CreateDate beside it is nullable and is omitted when null.
        /// </summary>
        [JsonProperty("createid", NullValueHandling = NullValueHandling.Ignore)]
        public int CreateId
        {
            get { return _createid; }
            set
            {
                _createid = value;
                OnPropertyChanged("CreateId");
            }
        }

        [JsonProperty("createdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createdate; }
            set
            {
                _createdate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        [JsonProperty("createby", NullValueHandling = NullValueHandling.Ignore)]
        public string CreateBy
        {
            get { return _createby; }
            set
            {
                _createby = value;
                OnPropertyChanged("CreateBy");
            }
        }
    }
}
