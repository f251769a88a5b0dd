/*
 * Describes one ContentHub membership entry: the object it belongs to (Object_Id and
 * Object_Type_Id), a membership table row key, a name, a MembershipType and an optional active
 * flag. Every JsonProperty here uses NullValueHandling.Ignore, so null references and null
 * nullable values are dropped from written JSON, and JSON nulls are skipped on read.
 */
using Bravatec.Core.Enums.ContentHub;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.ContentHub.Admin
{
    public class Membership : NotifyChangedProperty
    {
        /// <summary>
        /// The keys "Object_Id" and "Object_Type_Id" keep their capitals; as longs they are always
        /// written, and a skipped null leaves 0.
        /// </summary>
        private long _object_id;
        [JsonProperty("Object_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long Object_Id
        {
            get { return _object_id; }
            set { _object_id = value; OnPropertyChanged("Object_Id"); }
        }

        private long _object_type_id;
        [JsonProperty("Object_Type_Id", NullValueHandling = NullValueHandling.Ignore)]
        public long Object_Type_Id
        {
            get { return _object_type_id; }
            set { _object_type_id = value; OnPropertyChanged("Object_Type_Id"); }
        }

        private string _membershiptablerowkey;
        [JsonProperty("membershiptablerowkey", NullValueHandling = NullValueHandling.Ignore)]
        public string MembershipTableRowKey
        {
            get { return _membershiptablerowkey; }
            set { _membershiptablerowkey = value; OnPropertyChanged("MembershipTableRowKey"); }
        }

        private string _name;
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }


        /// <summary>
        /// MembershipType is an enum, which Newtonsoft writes as its number unless a
        /// StringEnumConverter is configured.
        /// </summary>
        private MembershipType _type;
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public MembershipType Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
        }

        private bool? _active;
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged("Active"); }
        }
    }
}
