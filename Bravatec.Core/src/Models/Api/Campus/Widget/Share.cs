/*
 * Holds six JSON-bound values: an item id, a narrative, a list of object ids with one object table
 * id, a reason id and a feed id. It derives directly from NotifyChangedProperty, not from the
 * widget Base, so it has none of the widget layout fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus.Widget
{
    public class Share : NotifyChangedProperty
    {
        public Share()
        {

        }

        /// <summary>
        /// All ids are non-nullable Int64, so a missing key leaves 0 and a JSON null fails
        /// deserialization.
        /// </summary>
        private Int64 _itemid;
        [JsonProperty("itemid")]
        public Int64 ItemId
        {
            get { return _itemid; }
            set { _itemid = value; OnPropertyChanged("ItemId"); }
        }

        private String _narrative;
        [JsonProperty("narrative")]
        public String Narrative
        {
            get { return _narrative; }
            set { _narrative = value; OnPropertyChanged("Narrative"); }
        }

        /// <summary>
        /// ObjectIds holds several ids against a single ObjectTableId. A null or empty list is
        /// stored as given, with no check.
        /// </summary>
        private List<Int64> _objectids;
        [JsonProperty("objectids")]
        public List<Int64> ObjectIds
        {
            get { return _objectids; }
            set { _objectids = value; OnPropertyChanged("ObjectIds"); }
        }

        private Int64 _objecttableid;
        [JsonProperty("objecttableid")]
        public Int64 ObjectTableId
        {
            get { return _objecttableid; }
            set { _objecttableid = value; OnPropertyChanged("ObjectTableId"); }
        }

        private Int64 _reasonid;
        [JsonProperty("reasonid")]
        public Int64 ReasonId
        {
            get { return _reasonid; }
            set { _reasonid = value; OnPropertyChanged("ReasonId"); }
        }

        private Int64 _feedid;
        [JsonProperty("feedid")]
        public Int64 FeedId
        {
            get { return _feedid; }
            set { _feedid = value; OnPropertyChanged("FeedId"); }
        }
    }
}
