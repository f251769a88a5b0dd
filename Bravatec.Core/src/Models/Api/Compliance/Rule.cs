/*
 * Compliance rule record with group, object, object-table and rule-type ids, an active flag, a
 * creation date, rule type and description strings, and a Note. Only Id uses
 * DefaultValueHandling.Ignore, so a null Id is left out of the JSON, while every other member is
 * always written, the ints as 0 and the flag as false when unset.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Compliance
{
    public class Rule : NotifyChangedProperty, IItem
    {
        #region Private Fields
        private long? _id;
        /// <summary>
        /// These ids are int while Id is a nullable long, so when reading, a number above
        /// Int32.MaxValue (2,147,483,647) throws instead of being stored.
        /// </summary>
        private int _groupid;
        private int _objectid;
        private int _object_tableid;
        private int _rule_typeid;
        private bool _active;
        private DateTime _createdate;
        private string _ruletype;
        private string _ruledescription;
        private Note _note;
        #endregion
        #region Public Properties
        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id { get => _id; set { _id = value; OnPropertyChanged(nameof(Id)); } }
        [JsonProperty("groupid")]
        public int Groupid { get => _groupid; set { _groupid = value; OnPropertyChanged(nameof(Groupid)); } }
        [JsonProperty("objectid")]
        public int Objectid { get => _objectid; set { _objectid = value; OnPropertyChanged(nameof(Objectid)); } }
        [JsonProperty("object_tableid")]
        public int Object_TableId { get => _object_tableid; set { _object_tableid = value; OnPropertyChanged(nameof(Object_TableId)); } }
        [JsonProperty("rule_typeid")]
        public int Rule_TypeId { get => _rule_typeid; set { _rule_typeid = value; OnPropertyChanged(nameof(Rule_TypeId)); } }
        [JsonProperty("active")]
        public bool Active { get => _active; set { _active = value; OnPropertyChanged(nameof(Active)); } }
        /// <summary>
        /// This key is "CreateDate" in Pascal case, unlike the lowercase keys around it. It is
        /// written exactly this way, and when reading, Newtonsoft falls back to a case-insensitive
        /// match.
        /// </summary>
        [JsonProperty("CreateDate")]
        public DateTime CreateDate { get => _createdate; set { _createdate = value; OnPropertyChanged(nameof(CreateDate)); } }
        [JsonProperty("ruletype")]
        public string RuleType { get => _ruletype; set { _ruletype = value; OnPropertyChanged(nameof(RuleType)); } }
        [JsonProperty("ruledescription")]
        public string RuleDescription { get => _ruledescription; set { _ruledescription = value; OnPropertyChanged(nameof(RuleDescription)); } }
        [JsonProperty("note")]
        public Note Note { get => _note; set { _note = value; OnPropertyChanged(nameof(Note)); } }
        #endregion
    }
}
