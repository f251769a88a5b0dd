using System;

using Bravatec.Core.Models.Api;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ActivityCentre
{
    /// <summary>
    /// A <see cref="Preference"/> object representats a preference for a given channel/category combination
    /// </summary>
    public class Preference : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// One preference row for a channel and category pair. It carries the create and amend
        /// audit fields as well.
        /// </summary>
        private long? _id;
        /// <summary>
        /// The unique id of the preference
        /// </summary>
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

        /// <summary>
        /// The JSON key for this property is "objectid"; "iconid" is a channel's icon, not this id.
        /// </summary>
        private long _objectid;
        /// <summary>
        /// The id of the object this preference controls
        /// </summary>
        [JsonProperty("objectid")]
        public long ObjectId
        {
            get { return _objectid; }
            set 
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }

        private string _objecttype;
        /// <summary>
        /// The type of the object this preference controls
        /// </summary>
        [JsonProperty("objecttype")]
        public string ObjectType
        {
            get { return _objecttype; }
            set 
            {
                _objecttype = value;
                OnPropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// Object_Type_Id is sent alongside the ObjectType name. Both are written on every
        /// serialization.
        /// </summary>
        private int _object_type_id;
        /// <summary>
        /// The id for the object type this preference controls
        /// </summary>
        [JsonProperty("object_type_id")]
        public int Object_Type_Id
        {
            get { return _object_type_id; }
            set 
            {
                _object_type_id = value;
                OnPropertyChanged("Object_Type_Id");
            }
        }
        

        private string _channel;
        /// <summary>
        /// The channel this preference controls
        /// </summary>
        [JsonProperty("channel")]
        public string Channel
        {
            get { return _channel; }
            set 
            {
                _channel = value;
                OnPropertyChanged("Channel");
            }
        }

        private string _category;
        /// <summary>
        /// The category this preference controls
        /// </summary>
        [JsonProperty("category")]
        public string Category
        {
            get { return _category; }
            set 
            {
                _category = value;
                OnPropertyChanged("Category");
            }
        }

        /// <summary>
        /// ChannelId and CategoryId are non-nullable. A missing key reads back as 0, not null.
        /// </summary>
        private long _channelid;
        /// <summary>
        /// The id of the channel the preference is linked to
        /// </summary>
        [JsonProperty("channelid")]
        public long ChannelId
        {
            get { return _channelid; }
            set 
            {
                _channelid = value;
                OnPropertyChanged("ChannelId");
            }
        }

        private long _categoryid;
        /// <summary>
        /// The id of the category the preference is linked to
        /// </summary>
        [JsonProperty("categoryid")]
        public long CategoryId
        {
            get { return _categoryid; }
            set 
            {
                _categoryid = value;
                OnPropertyChanged("CategoryId");
            }
        }

        /// <summary>
        /// CreateId and AmendId are non-nullable, so they read back as 0 when absent. In contrast,
        /// CreateDate and AmendDate stay null when absent.
        /// </summary>
        private long _createid;
        /// <summary>
        /// The id of the user who created this preference
        /// </summary>
        [JsonProperty("createid")]
        public long CreateId
        {
            get { return _createid; }
            set 
            {
                _createid = value;
                OnPropertyChanged("CreateId");
            }
        }

        private DateTime? _createdate;
        /// <summary>
        /// The date time this preference was created
        /// </summary>
        [JsonProperty("createdate")]
        public DateTime? CreateDate
        {
            get { return _createdate; }
            set 
            {
                _createdate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        private long _amendid;
        /// <summary>
        /// The id of the user who amended this preference
        /// </summary>
        [JsonProperty("amendid")]
        public long AmendId
        {
            get { return _amendid; }
            set 
            {
                _amendid = value;
                OnPropertyChanged("AmendId");
            }
        }

        private DateTime? _amenddate;
        /// <summary>
        /// The date time this preference was amended
        /// </summary>
        [JsonProperty("amenddate")]
        public DateTime? AmendDate
        {
            get { return _amenddate; }
            set 
            {
                _amenddate = value;
                OnPropertyChanged("AmendDate");
            }
        }

        /// <summary>
        /// This is a plain bool, so it is always written despite the Ignore setting.
        /// </summary>
        private bool _optedin;
        /// <summary>
        /// A <see cref="bool"/> representation of the opted in status of the notification
        /// </summary>
        [JsonProperty("optedin", NullValueHandling = NullValueHandling.Ignore)]
        public bool OptedIn
        {
            get { return _optedin; }
            set 
            {
                _optedin = value;
                OnPropertyChanged("OptedIn");
            }
        }
        /// <summary>
        /// Null is left out of the JSON, so "not set" stays distinct from an explicit false.
        /// </summary>
        private bool? _locked;
        /// <summary>
        /// A <see cref="bool"/> representation of the status of the notification
        /// </summary>
        [JsonProperty("locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Locked
        {
            get { return _locked; }
            set 
            {
                _locked = value;
                OnPropertyChanged("Locked");
            }
        }

        private bool _userSetting;
        /// <summary>
        /// A <see cref="bool"/> representation of the user setting status of the notification
        /// </summary>
        [JsonProperty("userSetting", NullValueHandling = NullValueHandling.Ignore)]
        public bool UserSetting
        {
            get { return _userSetting; }
            set 
            {
                _userSetting = value;
                OnPropertyChanged("UserSetting");
            }
        }

        /// <summary>
        /// Parent_CategoryId and Parent_CategoryName mirror the same keys on Notification, so both
        /// models bind from the same payload shape.
        /// </summary>
        private long _parent_categoryId;
        /// <summary>
        /// The id of the Parent Category
        /// </summary>
        [JsonProperty("parent_categoryid", NullValueHandling = NullValueHandling.Ignore)]
        public long Parent_CategoryId
        {
            get { return _parent_categoryId; }
            set
            {
                _parent_categoryId = value;
                OnPropertyChanged("Parent_CategoryId");
            }
        }

        private string _parent_categoryname;
        /// <summary>
        /// The description of the Parent Category
        /// </summary>
        [JsonProperty("parent_categoryname", NullValueHandling = NullValueHandling.Ignore)]
        public string Parent_CategoryName
        {
            get { return _parent_categoryname; }
            set 
            {
                _parent_categoryname = value;
                OnPropertyChanged("Parent_CategoryName");
            }
        }
    }
}
