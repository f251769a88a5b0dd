/*
 * Pairs one user group id with one user id as a membership row. Both are non-nullable ints, so a
 * missing key leaves 0. Each setter calls OnPropertyChanged with the property's name after storing
 * the value.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Cache
{
    public class User_Group_Members : NotifyChangedProperty
    {
        private int _user_Group_Id;
        [JsonProperty("user_group_id")]
        public int User_Group_Id
        {
            get => _user_Group_Id;
            set 
            { 
                _user_Group_Id = value;
                OnPropertyChanged(nameof(User_Group_Id));
            }
        }

        private int _user_Id;
        [JsonProperty("user_id")]
        public int User_Id
        {
            get => _user_Id;
            set 
            { 
                _user_Id = value;
                OnPropertyChanged(nameof(User_Id));    
            }
        }
    }
}
