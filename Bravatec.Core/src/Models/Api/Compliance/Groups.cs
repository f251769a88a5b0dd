using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Compliance
{
    /// <summary>
    /// Class Groups.
    /// Implements the <see cref="NotifyChangedProperty" />
    /// Implements the <see cref="IItem" />
    /// </summary>
    /// <seealso cref="NotifyChangedProperty" />
    /// <seealso cref="IItem" />
    public class Groups : NotifyChangedProperty, IItem
    {
        #region Field(s) 

        /// <summary>
        /// Along with the four lists, Id is left out of the JSON only while null, so a group that
        /// has no id yet is sent without one. Every other null field here is written as an explicit
        /// null, since no NullValueHandling is set.
        /// </summary>
        private long? _id;
        private string _description;
        private long? _scopeid;
        private long? _scope_tableid;
        private long? _behaviourid;
        private long? _group_typeid;
        private bool? _public;
        private bool? _active;
        private long? _createid;
        private string _createdby;
        private string _grouptype;
        private DateTime? _createdate;
        private List<Allocation> _allocation;
        private List<Objects> _object;
        private List<Rule> _rule;
        private List<Configuration> _configuration;

        #endregion

        #region Propetie(s)

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            // Ignore compares against default(long?), which is null, so an Id of 0 is still
            // written and only null is dropped.
            get => _id;
            set
            {
                _id = value;
                // The notification fires on every set, even when the value is unchanged. When
                // Json.NET fills an instance through these setters, listeners hear once for each
                // property present.
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [JsonProperty("Description")]
        public string Description
        {
            // The JSON name is capitalised, unlike most fields here. Json.NET writes it exactly as
            // given, so renaming it changes what the server receives, while reading still matches
            // regardless of case.
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Gets or sets the scopeid.
        /// </summary>
        /// <value>The scopeid.</value>
        [JsonProperty("scopeid")]
        public long? Scopeid
        {
            get => _scopeid;
            set
            {
                _scopeid = value;
                OnPropertyChanged(nameof(Scopeid));
            }
        }

        /// <summary>
        /// Gets or sets the scope table identifier.
        /// </summary>
        /// <value>The scope table identifier.</value>
        [JsonProperty("scope_tableid")]
        public long? Scope_TableId
        {
            get => _scope_tableid;
            set
            {
                _scope_tableid = value;
                OnPropertyChanged(nameof(Scope_TableId));
            }
        }

        /// <summary>
        /// Gets or sets the behaviourid.
        /// </summary>
        /// <value>The behaviourid.</value>
        [JsonProperty("behaviourid")]
        public long? Behaviourid
        {
            get => _behaviourid;
            set
            {
                _behaviourid = value;
                OnPropertyChanged(nameof(Behaviourid));
            }
        }

        /// <summary>
        /// Gets or sets the group type identifier.
        /// </summary>
        /// <value>The group type identifier.</value>
        [JsonProperty("group_typeid")]
        public long? Group_TypeId
        {
            get => _group_typeid;
            set
            {
                _group_typeid = value;
                OnPropertyChanged(nameof(Group_TypeId));
            }
        }

        /// <summary>
        /// Gets or sets the public.
        /// </summary>
        /// <value>The public.</value>
        [JsonProperty("Public")]
        public bool? Public
        {
            get => _public;
            set
            {
                _public = value;
                OnPropertyChanged(nameof(Public));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Groups"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        [JsonProperty("active")]
        public bool? Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }

        /// <summary>
        /// Gets or sets the create identifier.
        /// </summary>
        /// <value>The create identifier.</value>
        [JsonProperty("createid")]
        public long? CreateId
        {
            get => _createid;
            set
            {
                _createid = value;
                OnPropertyChanged(nameof(CreateId));
            }
        }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>The created by.</value>
        [JsonProperty("CreatedBy")]
        public string CreatedBy
        {
            get => _createdby;
            set
            {
                _createdby = value;
                OnPropertyChanged(nameof(CreatedBy));
            }
        }

        /// <summary>
        /// Gets or sets the type of the group.
        /// </summary>
        /// <value>The type of the group.</value>
        [JsonProperty("GroupType")]
        public string GroupType
        {
            get => _grouptype;
            set
            {
                _grouptype = value;
                OnPropertyChanged(nameof(GroupType));
            }
        }

        /// <summary>
        /// Gets or sets the create date.
        /// </summary>
        /// <value>The create date.</value>
        [JsonProperty("CreateDate")]
        public DateTime? CreateDate
        {
            get => _createdate;
            set
            {
                _createdate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }

        /// <summary>
        /// Gets or sets the allocation.
        /// </summary>
        /// <value>The allocation.</value>
        [JsonProperty("allocation", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Allocation> Allocation
        {
            // Only a null list is omitted. An empty list is not the default value and goes out as
            // [], so null and empty produce different JSON.
            get => _allocation;
            set
            {
                // Listeners hear only when the whole list is replaced. Add or Remove on the
                // List<T> itself raises nothing.
                _allocation = value;
                OnPropertyChanged(nameof(Allocation));
            }
        }

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        /// <value>The object.</value>
        [JsonProperty("object", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Objects> Object
        {
            get => _object;
            set
            {
                _object = value;
                OnPropertyChanged(nameof(Object));
            }
        }

        /// <summary>
        /// Gets or sets the rule.
        /// </summary>
        /// <value>The rule.</value>
        [JsonProperty("rule", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Rule> Rule
        {
            get => _rule;
            set
            {
                _rule = value;
                OnPropertyChanged(nameof(Rule));
            }
        }

        /// <summary>
        /// Gets the configurations.
        /// </summary>
        /// <value>The configurations.</value>
        [JsonProperty("configuration", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Configuration> Configurations
        {
            // The JSON field is the singular "configuration" while the property is plural. nameof
            // ties the notification to the property name, not to the JSON name.
            get => _configuration;
            set
            {
                _configuration = value;
                OnPropertyChanged(nameof(Configurations));
            }
        }
        #endregion
    }

    /// <summary>
    /// Class Objects.
    /// Implements the <see cref="NotifyChangedProperty" />
    /// Implements the <see cref="IItem" />
    /// </summary>
    /// <seealso cref="NotifyChangedProperty" />
    /// <seealso cref="IItem" />
    public class Objects : NotifyChangedProperty, IItem
    {
        #region Field(s) 

        /// <summary>
        /// Id is the only field of Objects that can be left out of the JSON. The rest are value
        /// types or have no Ignore setting, so they are always written.
        /// </summary>
        private long? _id;
        /// <summary>
        /// These ids are int while the matching ids in Groups are long?. A JSON number outside the
        /// Int32 range fails to deserialize, and a missing field leaves 0.
        /// </summary>
        private int _groupid;
        private int _objectid;
        private int _object_tableid;
        /// <summary>
        /// Active and CreateDate cannot be null. When never set, they are written as false and
        /// DateTime.MinValue, and a field missing from incoming JSON leaves those defaults in
        /// place.
        /// </summary>
        private bool _active;
        private DateTime _createdate;
        private string _objecttype;
        private string _objectdescription;

        #endregion

        #region Propetie(s)

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Gets or sets the groupid.
        /// </summary>
        /// <value>The groupid.</value>
        [JsonProperty("groupid")]
        public int Groupid
        {
            get => _groupid;
            set
            {
                _groupid = value;
                OnPropertyChanged(nameof(Groupid));
            }
        }

        /// <summary>
        /// Gets or sets the objectid.
        /// </summary>
        /// <value>The objectid.</value>
        [JsonProperty("objectid")]
        public int Objectid
        {
            get => _objectid;
            set
            {
                _objectid = value;
                OnPropertyChanged(nameof(Objectid));
            }
        }

        /// <summary>
        /// Gets or sets the object table identifier.
        /// </summary>
        /// <value>The object table identifier.</value>
        [JsonProperty("object_tableid")]
        public int Object_TableId
        {
            get => _object_tableid;
            set
            {
                _object_tableid = value;
                OnPropertyChanged(nameof(Object_TableId));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Objects"/> is active.
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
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
        /// Gets or sets the create date.
        /// </summary>
        /// <value>The create date.</value>
        [JsonProperty("CreateDate")]
        public DateTime CreateDate
        {
            get => _createdate;
            set
            {
                _createdate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }

        /// <summary>
        /// Gets or sets the type of the object.
        /// </summary>
        /// <value>The type of the object.</value>
        [JsonProperty("objecttype")]
        public string ObjectType
        {
            get => _objecttype;
            set
            {
                _objecttype = value;
                OnPropertyChanged(nameof(ObjectType));
            }
        }

        /// <summary>
        /// Gets or sets the object description.
        /// </summary>
        /// <value>The object description.</value>
        [JsonProperty("objectdescription")]
        public string ObjectDescription
        {
            get => _objectdescription;
            set { _objectdescription = value;
                // Like every setter here, this notifies without checking whether the value
                // changed.
                OnPropertyChanged(nameof(ObjectDescription));
            }
        }

        #endregion
    }

    /// <summary>
    /// Class Note.
    /// Implements the <see cref="NotifyChangedProperty" />
    /// Implements the <see cref="IItem" />
    /// </summary>
    /// <seealso cref="NotifyChangedProperty" />
    /// <seealso cref="IItem" />
    public class Note : NotifyChangedProperty, IItem
    {
        #region Field(s) 

        /// <summary>
        /// A note without an id is sent with the id omitted, but Message is always written, as null
        /// when unset.
        /// </summary>
        private long? _id;
        private string _message;

        #endregion

        #region Propetie(s)

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                // Id is the only Note field whose null is omitted, because only it carries
                // DefaultValueHandling.Ignore.
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        [JsonProperty("message")]
        public string Message
        {
            get => _message;
            set { _message = value;
                OnPropertyChanged(nameof(Message));
            }
        }

        #endregion
    }


}
