/*
 * Links a user group to a permission key for a report, carrying each id together with its
 * description text. It has no JsonProperty attributes, so with default settings the JSON keys are
 * the property names. Each setter assigns its field and then calls OnPropertyChanged with the
 * property name.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    public class ReportConfigReportsUsersPermission : NotifyChangedProperty
    {

        private int _id;
        private int _reportId;
        private int _userGroupId;
        /// <summary>
        /// The description strings are stored beside their ids as supplied; nothing here looks them
        /// up from UserGroupId or PermissionKeyId, so changing an id leaves its description
        /// unchanged.
        /// </summary>
        private string _userGroupDescription;
        private int _permissionKeyId;
        private string _permissionDescription;

        public int Id
        {
            get => _id; 
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public int ReportId
        {
            get => _reportId; 
            set
            {
                _reportId = value;
                OnPropertyChanged("ReportId");
            }
        }

        public int UserGroupId
        {
            get => _userGroupId; 
            set
            {
                _userGroupId = value;
                OnPropertyChanged("UserGroupId");
            }
        }

        public string UserGroupDescription
        {
            get => _userGroupDescription; 
            set
            {
                _userGroupDescription = value;
                OnPropertyChanged("UserGroupDescription");
            }
        }

        public int PermissionKeyId
        {
            get => _permissionKeyId; 
            set
            {
                _permissionKeyId = value;
                OnPropertyChanged("PermissionKeyId");
            }
        }

        public string PermissionDescription
        {
            get => _permissionDescription; 
            set
            {
                _permissionDescription = value;
                OnPropertyChanged("PermissionDescription");
            }
        }
    }
}
