/*
 * Describes one tag entry with ids for an object and its table, a target and its type, and a tag,
 * plus creator and amender ids with their dates, a reference, a name, a position and a site name.
 * Setters store the value and then call OnPropertyChanged with the property name. Every field is a
 * non-nullable value type or a string, and no DefaultValueHandling is set, so a zero id or a
 * DateTime.MinValue date is a real value in the object; whether it is written depends on the
 * serializer's settings.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.News
{
    public class News_Tag : NotifyChangedProperty
    {
        /// <summary>
        /// A plain long, so a tag with no assigned id holds 0 rather than null, and nothing here
        /// distinguishes the two.
        /// </summary>
        private long _id;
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
        private long _object_Id;
        [JsonProperty("object_Id")]
        public long Object_Id
        {
            get { return _object_Id; }
            set
            {
                _object_Id = value;
                OnPropertyChanged("Object_Id");
            }
        }
        /// <summary>
        /// Object_Table_Id, Target_Type_Id and Tag_Id are int, while Id, Object_Id, Target_Id,
        /// Create_Id and Amend_Id are long, so values past int.MaxValue (2147483647) fit only in
        /// the long ones.
        /// </summary>
        private int _object_Table_Id;
        [JsonProperty("object_Table_Id")]
        public int Object_Table_Id
        {
            get { return _object_Table_Id; }
            set
            {
                _object_Table_Id = value;
                OnPropertyChanged("Object_Table_Id");
            }
        }
        private long _target_Id;
        [JsonProperty("target_Id")]
        public long Target_Id
        {
            get { return _target_Id; }
            set
            {
                _target_Id = value;
                OnPropertyChanged("Target_Id");
            }
        }
        private int _target_Type_Id;
        [JsonProperty("target_Type_Id")]
        public int Target_Type_Id
        {
            get { return _target_Type_Id; }
            set
            {
                _target_Type_Id = value;
                OnPropertyChanged("Target_Type_Id");
            }
        }
        private int _tag_Id;
        [JsonProperty("tag_Id")]
        public int Tag_Id
        {
            get { return _tag_Id; }
            set
            {
                _tag_Id = value;
                OnPropertyChanged("Tag_Id");
            }
        }
        /// <summary>
        /// A plain bool, so a JSON object without active deserializes as false.
        /// </summary>
        private bool _active;
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        private long _create_Id;
        [JsonProperty("create_Id")]
        public long Create_Id
        {
            get { return _create_Id; }
            set
            {
                _create_Id = value;
                OnPropertyChanged("Create_Id");
            }
        }
        /// <summary>
        /// An unset date stays DateTime.MinValue; Amend_Date behaves the same way, so a tag that
        /// was never amended still holds a date, namely the minimum one.
        /// </summary>
        private DateTime _create_Date;
        [JsonProperty("create_Date")]
        public DateTime Create_Date
        {
            get { return _create_Date; }
            set
            {
                _create_Date = value;
                OnPropertyChanged("Create_Date");
            }
        }
        private long _amend_Id;
        [JsonProperty("amend_Id")]
        public long Amend_Id
        {
            get { return _amend_Id; }
            set
            {
                _amend_Id = value;
                OnPropertyChanged("Amend_Id");
            }
        }
        private DateTime _amend_Date;
        [JsonProperty("amend_Date")]
        public DateTime Amend_Date
        {
            get { return _amend_Date; }
            set
            {
                _amend_Date = value;
                OnPropertyChanged("Amend_Date");
            }
        }
        private string _reference;
        [JsonProperty("reference")]
        public string Reference
        {
            get { return _reference; }
            set
            {
                _reference = value;
                OnPropertyChanged("Reference");
            }
        }
        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _position;
        [JsonProperty("position")]
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }
        /// <summary>
        /// The JSON key is all lower case, "sitename", unlike the underscore-separated keys of the
        /// other members; changing either the attribute string or the sender's key breaks the
        /// mapping.
        /// </summary>
        private string _siteName;
        [JsonProperty("sitename")]
        public string SiteName
        {
            get { return _siteName; }
            set
            {
                _siteName = value;
                OnPropertyChanged("SiteName");
            }
        }
    }
}
