/*
 * Relates a pathway folder to a pathway group, a parent and a root folder, together with a level
 * and an active flag. All ids are non-nullable ints, so an id absent from the JSON stays 0 and
 * cannot be told apart from a real 0. Each setter assigns its field and then calls
 * OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Pathway
{
    public class PathwayFolderRelation : NotifyChangedProperty
    {
        #region Variables

        private int _id;
        private int _pathway_Group_id;
        private int _parent_id;
        private int _root_pathway_folder;
        private int _level;
        private bool _active; 
        #endregion

        #region Properties

        [JsonProperty("id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// The key "pathwaygroupid" has no underscores, while the property name has them; the key
        /// is what binds.
        /// </summary>
        [JsonProperty("pathwaygroupid")]
        public int Pathway_Group_Id
        {
            get => _pathway_Group_id;
            set
            {
                _pathway_Group_id = value;
                OnPropertyChanged("Pathway_Group_Id");
            }
        }

        /// <summary>
        /// An int, not int?, so what a JSON null does here depends on the serializer settings
        /// rather than yielding null.
        /// </summary>
        [JsonProperty("parentid")]
        public int Parent_Id
        {
            get => _parent_id;
            set
            {
                _parent_id = value;
                OnPropertyChanged("Parent_Id");
            }
        }

        [JsonProperty("root_pathway_folder")]
        public int Root_Pathway_Folder
        {
            get => _root_pathway_folder;
            set
            {
                _root_pathway_folder = value;
                OnPropertyChanged("Root_Pathway_Folder");
            }
        }

        /// <summary>
        /// Stored as delivered; nothing here ties Level to the chain of Parent_Id values.
        /// </summary>
        [JsonProperty("level")]
        public int Level
        {
            get => _level;
            set
            {
                _level = value;
                OnPropertyChanged("Level");
            }
        }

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
