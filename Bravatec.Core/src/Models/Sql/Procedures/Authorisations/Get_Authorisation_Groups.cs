/*
 * Carries one authorisation group: its id, description, optional parent group id, counts of child
 * authorisations, child folders and active child folders, a display order and an active flag. It
 * derives straight from NotifyChangedProperty, and each setter assigns its field and then calls
 * OnPropertyChanged with the property's name, even when the value is unchanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Authorisations
{
    public class Get_Authorisation_Groups : NotifyChangedProperty
    {
        #region Variables

        private long _authorisationgroupid;
        private string _description;
        private long? _parentGroupId;
        private int _totalchildauthorisations;
        private int _number_child_folders;
        private int _number_active_child_folders;
        private int _displayOrder;
        private bool _active;

        #endregion

        #region Properties

        [JsonProperty("authorisationgroupid")]
        public long AuthorisationGroupId
        {
            get => _authorisationgroupid;
            set
            {
                _authorisationgroupid = value;
                OnPropertyChanged("AuthorisationGroupId");
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// long?, so a JSON null reads as null rather than 0, which keeps "no parent id" apart from
        /// a parent id of 0.
        /// </summary>
        [JsonProperty("parentgroupid")]
        public long? ParentGroupId
        {
            get => _parentGroupId;
            set
            {
                _parentGroupId = value;
                OnPropertyChanged("ParentGroupId");
            }
        }

        /// <summary>
        /// The counts are plain ints stored as delivered; nothing here checks, for example, that
        /// Number_Active_Child_Folders is no more than Number_Child_Folders.
        /// </summary>
        [JsonProperty("totalchildauthorisations")]
        public int TotalChildAuthorisations
        {
            get => _totalchildauthorisations;
            set
            {
                _totalchildauthorisations = value;
                OnPropertyChanged("TotalChildAuthorisations");
            }
        }

        [JsonProperty("number_child_folders")]
        public int Number_Child_Folders
        {
            get => _number_child_folders;
            set
            {
                _number_child_folders = value;
                OnPropertyChanged("Number_Child_Folders");
            }
        }

        [JsonProperty("number_active_child_folders")]
        public int Number_Active_Child_Folders
        {
            get => _number_active_child_folders;
            set
            {
                _number_active_child_folders = value;
                OnPropertyChanged("Number_Active_Child_Folders");
            }
        }

        /// <summary>
        /// Backed by _displayOrder; sorting groups by this value is left to callers.
        /// </summary>
        [JsonProperty("displayorder")]
        public int DisplayOrder
        {
            get => _displayOrder;
            set
            {
                _displayOrder = value;
                OnPropertyChanged("DisplayOrder");
            }
        }

        /// <summary>
        /// A bool here, whereas several other row types in these files hold their active value as
        /// int or int?.
        /// </summary>
        [JsonProperty("active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        #endregion
    }
}
