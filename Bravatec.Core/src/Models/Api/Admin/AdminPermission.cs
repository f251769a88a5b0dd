/*
 * Holds one permission record as it travels to and from the API: an integer id, a permission name
 * and value, and a set of integer links (table, key, object, multi and parent). Each setter stores
 * the value in its backing field and then calls the inherited OnPropertyChanged with the
 * property's own name. That call happens on every assignment, even when the new value equals the
 * old one. The JsonProperty attributes fix the camelCase keys used in the JSON, so renaming a C#
 * property does not change the JSON.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminPermission : NotifyChangedProperty
    {
        /// <summary>
        /// Backing fields start at the type default. An object built without JSON therefore has 0
        /// for every id and null for every string, and a key absent from the JSON leaves that
        /// default in place.
        /// </summary>
        private int _id = default(int);
        private string _permissionname = default(string);
        private string _tablename = default(string);
        private int _tableid = default(int);
        private int _keyid = default(int);
        private int _objectid = default(int);
        private int _multiid = default(int);
        private int _parentid = default(int);
        private string _permissionvalue = default(string);


        [JsonProperty("id")]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                // The string passed must match the property name exactly; renaming Id without
                // changing this literal would report a name that listeners do not recognise.
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("permissionName")]
        public string PermissionName
        {
            get { return _permissionname; }
            set
            {
                _permissionname = value;
                OnPropertyChanged("PermissionName");
            }
        }

        [JsonProperty("tableName")]
        public string TableName
        {
            get { return _tablename; }
            set
            {
                _tablename = value;
                OnPropertyChanged("TableName");
            }
        }

        [JsonProperty("tableId")]
        public int TableId
        {
            get { return _tableid; }
            set
            {
                _tableid = value;
                OnPropertyChanged("TableId");
            }
        }

        [JsonProperty("keyId")]
        public int KeyId
        {
            get { return _keyid; }
            set
            {
                _keyid = value;
                OnPropertyChanged("KeyId");
            }
        }

        [JsonProperty("objectId")]
        public int ObjectId
        {
            get { return _objectid; }
            set
            {
                _objectid = value;
                OnPropertyChanged("ObjectId");
            }
        }

        [JsonProperty("multiId")]
        public int MultiId
        {
            get { return _multiid; }
            set
            {
                _multiid = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("parentId")]
        public int ParentId
        {
            get { return _parentid; }
            set
            {
                _parentid = value;
                OnPropertyChanged("ParentId");
            }
        }

        [JsonProperty("permissionValue")]
        public string PermissionValue
        {
            get { return _permissionvalue; }
            set
            {
                _permissionvalue = value;
                OnPropertyChanged("PermissionValue");
            }
        }
    }
}
