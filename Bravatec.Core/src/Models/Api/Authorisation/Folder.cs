/*
 * Models a folder in a tree. Each Folder can hold a Parent folder, a list of child folders and a
 * list of Authorisation entries, while each Authorisation points back to a Folder through its own
 * Parent. Serialization goes through Newtonsoft.Json with DefaultValueHandling.Ignore, so members
 * at their default (null, or 0 for the two int totals) are omitted when writing. Every setter
 * assigns its field and then calls the inherited OnPropertyChanged.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Bravatec.Core.Models.Api.Authorisation
{
    public class Folder : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _name;
        /// <summary>
        /// Parent and Children are set independently and nothing here keeps them in step, so
        /// setting one on a folder updates neither side of the other link.
        /// </summary>
        private Folder _parent;
        private int? _displayorder;
        private List<Authorisation> _authorisations;
        private List<Folder> _children;
        private int _totalChildFolders;
        private int _totalauthorisations;
        private bool? _active;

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

        [JsonProperty("parent", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Folder Parent
        {
            get => _parent;
            set
            {
                _parent=value;
                OnPropertyChanged();
            }
        }
        [JsonProperty("displayorder", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? DisplayOrder
        {
            get => _displayorder;
            set
            {
                _displayorder=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("authorisations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Authorisation> Authorisations
        {
            get => _authorisations;
            set
            {
                _authorisations=value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Children and Authorisations are replaced only as whole lists, so in-place edits to
        /// either list do not run the setter. A null list is omitted on writing, while an empty one
        /// is written as [].
        /// </summary>
        [JsonProperty("children", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<Folder> Children
        {
            get => _children;
            set
            {
                _children=value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// TotalChildFolders and Totalauthorisations are plain ints stored as given, not counted
        /// from Children or Authorisations, so nothing here keeps them equal to those lists'
        /// counts. A total of 0 is omitted on writing.
        /// </summary>
        [JsonProperty("totalchildfolders", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TotalChildFolders
        {
            get => _totalChildFolders;
            set
            {
                _totalChildFolders=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("totalauthorisations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int Totalauthorisations
        {
            get => _totalauthorisations;
            set
            {
                _totalauthorisations=value;
                OnPropertyChanged();
            }
        }

        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool? Active
        {
            get => _active;
            set
            {
                _active=value;
                OnPropertyChanged();
            }
        }
    }
}
