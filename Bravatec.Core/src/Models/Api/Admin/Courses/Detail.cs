/*
 * A course detail model holds scalar fields plus lists of Property and Config entries and is
 * serialized with Newtonsoft.Json. Each setter assigns its field and then calls the base
 * OnPropertyChanged with the property name, unconditionally. Unlike Property and Config, no
 * attribute here sets NullValueHandling, so nulls are written as explicit JSON nulls, for example
 * "id": null for a record without an Id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Admin.Courses
{
    public class Detail : NotifyChangedProperty
    {
        private long? _id;
        private int _type_id;
        private string _title;
        private string _description;
        private string _iconurl;
        private string _colour;
        private string _scormupload;
        /// <summary>
        /// Both lists start empty, so a new Detail serializes them as [] and callers can Add
        /// without a null check.
        /// </summary>
        private List<Property> _properties = new List<Property>();
        private List<Config> _configs = new List<Config>();

        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("type_id")]
        public int Type_Id
        {
            get { return _type_id; }
            set
            {
                _type_id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        [JsonProperty("title")]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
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

        [JsonProperty("iconurl")]
        public string IconUrl
        {
            get { return _iconurl; }
            set
            {
                _iconurl = value;
                OnPropertyChanged("IconUrl");
            }
        }

        [JsonProperty("colour")]
        public string Colour
        {
            get { return _colour; }
            set
            {
                _colour = value;
                OnPropertyChanged("Colour");
            }
        }

        [JsonProperty("scormupload")]
        public string ScormUpload
        {
            get { return _scormupload; }
            set
            {
                _scormupload = value;
                OnPropertyChanged("ScormUpload");
            }
        }

        /// <summary>
        /// Adding or removing items changes the list in place and raises no notification; only
        /// assigning a new list through this setter does.
        /// </summary>
        [JsonProperty("properties")]
        public List<Property> Properties
        {
            get { return _properties; }
            // A JSON null for "properties" reaches this setter, because nulls are not ignored
            // here, and leaves the list null.
            set
            {
                _properties = value;
                OnPropertyChanged("Properties");
            }
        }

        /// <summary>
        /// When reading, Json.NET by default fills the list already held rather than creating a new
        /// one, so a non-null array may never call this setter and raise its notification.
        /// </summary>
        [JsonProperty("configs")]
        public List<Config> Configs
        {
            get { return _configs; }
            set
            {
                _configs = value;
                OnPropertyChanged("Configs");
            }
        }
    }
}
