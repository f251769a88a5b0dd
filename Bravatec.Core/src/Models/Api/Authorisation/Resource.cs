/*
 * Models one resource as a change-notifying object serialized by Newtonsoft.Json. It has audit
 * fields for who added and who last amended it, each held both as an id and as a string. Unlike
 * Folder and Authorisation, it refers to its parent only by numeric id, so no nested object is
 * needed to read or write it. All keys use DefaultValueHandling.Ignore, and every setter assigns
 * the field before calling the inherited OnPropertyChanged.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class Resource : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _type;
        private string _name;
        /// <summary>
        /// _parent_Id is a nullable long, so null omits "parent_id" on writing. A parent id of 0 is
        /// still written, since the default of long? is null.
        /// </summary>
        private long? _parent_Id;
        private bool _active;
        private long? _addedById;
        private string _addedBy;
        private long? _amendedById;
        private string _amendedBy;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Id
        {
            get => _id;
            set
            {
                _id=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type
        {
            get => _type;
            set
            {
                _type=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Name
        {
            get => _name;
            set
            {
                _name=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("parent_id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? Parent_Id
        {
            get => _parent_Id;
            set
            {
                _parent_Id=value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Active is a plain bool, so under DefaultValueHandling.Ignore an inactive resource has no
        /// "active" key in the output and only true is written. A reader of that JSON has to treat
        /// a missing key as false.
        /// </summary>
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool Active
        {
            get => _active;
            set
            {
                _active=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// AddedById and AddedBy, like AmendedById and AmendedBy, are separate members; setting the
        /// id does not change the name, nor the other way round.
        /// </summary>
        [JsonProperty("addedById", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? AddedById
        {
            get => _addedById;
            set
            {
                _addedById=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("addedBy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AddedBy
        {
            get => _addedBy;
            set
            {
                _addedBy=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("amendedById", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? AmendedById
        {
            get => _amendedById;
            set
            {
                _amendedById=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("amendedBy", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string AmendedBy
        {
            get => _amendedBy;
            set
            {
                _amendedBy=value;
                OnPropertyChanged();
            }
        }
    }
}
