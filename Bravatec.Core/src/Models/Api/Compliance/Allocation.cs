/*
 * Holds one allocation record for JSON exchange. Each property stores into its private field and
 * then calls the inherited OnPropertyChanged with its own name, on every assignment and without
 * comparing the old and new values. Only Id carries DefaultValueHandling.Ignore, so it alone is
 * dropped while null.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Compliance
{
    public class Allocation : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// Nullable so a record can exist without an id; while null, the id key is left out of the
        /// JSON.
        /// </summary>
        private long? _id;
        private int _groupid;
        private int _objectid;
        private int _object_tableid;
        private int _allocation_typeid;
        private bool _active;
        private DateTime _createdate;
        private string _allocationtype;
        private string _allocationdescription;

       [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged( nameof( Id ) ); }
        }
        /// <summary>
        /// These int, bool and DateTime members have no per-property default handling, so under
        /// default serializer settings unset values are still written: a new Allocation with only
        /// Groupid = 5 serializes groupid 5, objectid 0, object_tableid 0, allocation_typeid 0,
        /// active false and CreateDate 0001-01-01T00:00:00.
        /// </summary>
        [JsonProperty("groupid")]
        public int Groupid
        {
            get { return _groupid; }
            set { _groupid = value; OnPropertyChanged( nameof( Groupid ) ); }
        }
        [JsonProperty("objectid")]
        public int Objectid
        {
            get { return _objectid; }
            set { _objectid = value; OnPropertyChanged( nameof( Objectid ) ); }
        }
        [JsonProperty("object_tableid")]
        public int Object_TableId
        {
            get { return _object_tableid; }
            set { _object_tableid = value; OnPropertyChanged( nameof( Object_TableId ) ); }
        }
        [JsonProperty("allocation_typeid")]
        public int Allocation_TypeId
        {
            get { return _allocation_typeid; }
            set { _allocation_typeid = value; OnPropertyChanged( nameof( Allocation_TypeId  ) ); }
        }
        [JsonProperty("active")]
        public bool Active
        {
            get { return _active; }
            set { _active = value; OnPropertyChanged( nameof( Active ) ); }
        }
        /// <summary>
        /// The key is written as CreateDate, in mixed case, unlike every other key in this class.
        /// </summary>
        [JsonProperty("CreateDate")]
        public DateTime CreateDate
        {
            get { return _createdate; }
            set { _createdate = value; OnPropertyChanged( nameof( CreateDate ) ); }
        }
        /// <summary>
        /// Under default settings both strings are written as null when unset, rather than being
        /// dropped.
        /// </summary>
        [JsonProperty("allocationtype")]
        public string AllocationType
        {
            get { return _allocationtype; }
            set { _allocationtype = value; OnPropertyChanged( nameof( AllocationType ) ); }
        }
        [JsonProperty("allocationdescription")]
        public string AllocationDescription
        {
            get { return _allocationdescription; }
            set { _allocationdescription = value; OnPropertyChanged( nameof( AllocationDescription ) ); }
        }
    }
}
