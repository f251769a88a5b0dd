/*
 * Links a record to a related object, carrying the record's own id and parent id, the related
 * object's id, name and parent name, a type string and a link name. The keys mix casing: some are
 * all lower case and others start with a capital letter, exactly as each JsonProperty states. Each
 * setter stores its value and then calls OnPropertyChanged with the property name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Resource
{
    public class Get_Resource_Associated_Objects : NotifyChangedProperty
    {
        #region Variables

        private long _id;
        private long _parent_id;
        private string _related_Parent_Name;
        private string _related_Name;
        private long _related_id;
        private string _type;
        private string _link_Name;
        #endregion

        #region Properties

        [JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("parent_id")]
        public long Parent_Id
        {
            get => _parent_id;
            set
            {
                _parent_id = value;
                OnPropertyChanged("Parent_Id");
            }
        }

        /// <summary>
        /// The key "Related_Parent_Name" is capitalised; Json.NET tries an exact match first and
        /// then a case-insensitive one when reading, so lower-case input still binds, but output is
        /// written with this exact casing.
        /// </summary>
        [JsonProperty("Related_Parent_Name")]
        public string Related_Parent_Name
        {
            get => _related_Parent_Name;
            set
            {
                _related_Parent_Name = value;
                OnPropertyChanged("Related_Parent_Name");
            }
        }

        [JsonProperty("Related_Name")]
        public string Related_Name
        {
            get => _related_Name;
            set
            {
                _related_Name = value;
                OnPropertyChanged("Related_Name");
            }
        }

        /// <summary>
        /// Related_Id is a long on "Related_Id", while Id and Parent_Id use lower-case keys.
        /// </summary>
        [JsonProperty("Related_Id")]
        public long Related_Id
        {
            get => _related_id;
            set
            {
                _related_id = value;
                OnPropertyChanged("Related_Id");
            }
        }

        /// <summary>
        /// A free-form string; no set of allowed values is enforced here. Inside this class the
        /// simple name Type refers to this property, not to System.Type.
        /// </summary>
        [JsonProperty("Type")]
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// The key "link_Name" keeps a capital N, and output reproduces that casing.
        /// </summary>
        [JsonProperty("link_Name")]
        public string Link_Name
        {
            get => _link_Name;
            set
            {
                _link_Name = value;
                OnPropertyChanged("Link_Name");
            }
        }
        #endregion
    }
}
