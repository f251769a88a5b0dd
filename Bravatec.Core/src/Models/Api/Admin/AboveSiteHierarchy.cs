/*
 * Holds one node of a hierarchy as it is read from or written to JSON. The node carries identity
 * numbers, a first name and surname, a position, and the ids that link it to parent and child
 * nodes. Newtonsoft.Json binds each property to the camel-case key in its JsonProperty attribute,
 * so renaming a C# property does not change the wire format. Each setter stores the value and then
 * passes the property name to the inherited OnPropertyChanged. There is no check against the old
 * value, so assigning the same value again still reports a change.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class AboveSiteHierarchy : NotifyChangedProperty
    {
        private int _id;
        /// <summary>
        /// Parents are held as a list, so a node can name more than one parent; a null or absent
        /// JSON key leaves this null rather than an empty list.
        /// </summary>
        private List<int> _parentId;
        private int _multiId;
        private int _multiuserId;
        private string _firstName;
        private string _surname;
        private int _positionId;
        private string _positionDescription;
        /// <summary>
        /// Stored separately from _childIds: setting ChildIds leaves this count as it was, so the
        /// two agree only if the JSON carried matching values.
        /// </summary>
        private int _childCount;
        private List<int> _childIds;

        [JsonProperty(PropertyName = "id")]
        public int Id
        {
            get => this._id;
            set
            {
                this._id = value;
                // This setter passes a literal name, unlike the nameof used by the other setters,
                // so a rename of Id would need this string changed by hand to keep the reported
                // name matching.
                this.OnPropertyChanged("Id");
            }
        }

        [JsonProperty(PropertyName = "parentId")]
        public List<int> ParentId
        {
            get => this._parentId;
            set
            {
                // Only replacing the whole list reaches this call; adding to or removing from the
                // existing list in place reports nothing.
                this._parentId = value;
                this.OnPropertyChanged(nameof(this.ParentId));
            }
        }

        [JsonProperty(PropertyName = "multiId")]
        public int MultiId
        {
            get => this._multiId;
            set
            {
                this._multiId = value;
                this.OnPropertyChanged(nameof(this.MultiId));
            }
        }

        [JsonProperty(PropertyName = "multiuserId")]
        public int MultiUserId
        {
            get => this._multiuserId;
            set
            {
                this._multiuserId = value;
                this.OnPropertyChanged(nameof(this.MultiUserId));
            }
        }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName
        {
            get => this._firstName;
            set
            {
                this._firstName = value;
                this.OnPropertyChanged(nameof(this.FirstName));
            }
        }

        [JsonProperty(PropertyName = "surname")]
        public string Surname
        {
            get => this._surname;
            set
            {
                this._surname = value;
                this.OnPropertyChanged(nameof(this.Surname));
            }
        }

        [JsonProperty(PropertyName = "positionId")]
        public int PositionId
        {
            get => this._positionId;
            set
            {
                this._positionId = value;
                this.OnPropertyChanged(nameof(this.PositionId));
            }
        }

        [JsonProperty(PropertyName = "positionDescription")]
        public string PositionDescription
        {
            get => this._positionDescription;
            set
            {
                this._positionDescription = value;
                this.OnPropertyChanged(nameof(this.PositionDescription));
            }
        }

        [JsonProperty(PropertyName = "childCount")]
        public int ChildCount
        {
            get => this._childCount;
            set
            {
                this._childCount = value;
                this.OnPropertyChanged(nameof(this.ChildCount));
            }
        }

        [JsonProperty(PropertyName = "childIds")]
        public List<int> ChildIds
        {
            get => this._childIds;
            set
            {
                this._childIds = value;
                this.OnPropertyChanged(nameof(this.ChildIds));
            }
        }
    }
}
