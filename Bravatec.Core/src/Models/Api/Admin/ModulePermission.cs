/*
 * JSON model of one permission entry, with keys in lower camel case that match the property names.
 * It links a module (ModuleId, ModuleType, ModuleName) to a recipient (GrantedToId, GrantedToType,
 * GrantedToName). The grant kind is given twice, as GrantType text and as GrantTypeId. Each setter
 * assigns and then calls the inherited OnPropertyChanged.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class ModulePermission : NotifyChangedProperty
    {
        /// <summary>
        /// All ids are non-nullable long. Absent keys read as 0, and with default serializer
        /// settings a JSON null fails deserialization.
        /// </summary>
        private long _id;
        private long _moduleId;
        private string _moduleType;
        /// <summary>
        /// GrantedToId is paired with the GrantedToType string, and this class holds no other link
        /// between them, so a caller reading the id needs the type beside it.
        /// </summary>
        private long _grantedToId;
        private string _grantedToType;
        private string _grantedToName;
        /// <summary>
        /// GrantType and GrantTypeId are stored independently. Setting one does not update the
        /// other, so a caller changing the grant must set both.
        /// </summary>
        private string _grantType;
        private long _grantTypeId;
        /// <summary>
        /// ModuleName and GrantedToName are text carried beside the ids. Changing a name here
        /// changes no id.
        /// </summary>
        private string _moduleName;

        [Newtonsoft.Json.JsonProperty("id")]
        public long Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        [Newtonsoft.Json.JsonProperty("moduleId")]
        public long ModuleId
        {
            get => _moduleId;
            set
            {
                _moduleId = value;
                OnPropertyChanged(nameof(ModuleId));
            }
        }

        [Newtonsoft.Json.JsonProperty("moduleType")]
        public string ModuleType
        {
            get => _moduleType;
            set
            {
                _moduleType = value;
                OnPropertyChanged(nameof(ModuleType));
            }
        }

        [Newtonsoft.Json.JsonProperty("grantedToId")]
        public long GrantedToId
        {
            get => _grantedToId;
            set
            {
                _grantedToId = value;
                OnPropertyChanged(nameof(GrantedToId));
            }
        }

        [Newtonsoft.Json.JsonProperty("grantedToType")]
        public string GrantedToType
        {
            get => _grantedToType;
            set
            {
                _grantedToType = value;
                OnPropertyChanged(nameof(GrantedToType));
            }
        }

        [Newtonsoft.Json.JsonProperty("grantedToName")]
        public string GrantedToName
        {
            get => _grantedToName;
            set
            {
                _grantedToName = value;
                OnPropertyChanged(nameof(GrantedToName));
            }
        }

        [Newtonsoft.Json.JsonProperty("grantType")]
        public string GrantType
        {
            get => _grantType;
            set
            {
                _grantType = value;
                OnPropertyChanged(nameof(GrantType));
            }
        }

        [Newtonsoft.Json.JsonProperty("grantTypeId")]
        public long GrantTypeId
        {
            get => _grantTypeId;
            set
            {
                _grantTypeId = value;
                OnPropertyChanged(nameof(GrantTypeId));
            }
        }

        [Newtonsoft.Json.JsonProperty("moduleName")]
        public string ModuleName
        {
            get => _moduleName;
            set
            {
                _moduleName = value;
                OnPropertyChanged(nameof(ModuleName));
            }
        }
    }



}
