/*
 * Holds a user's RestauranTrak id, linked Bravatec user id and name, mapped to all-lowercase JSON
 * keys. Each setter stores its value and calls OnPropertyChanged with a string literal that names
 * the property.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.RestauranTrak
{
    public class User : Base
    {
        private int _restauranTrakUserId;
        private long _bravatecUser;
        private string _firstName;
        private string _lastName;

        /// <summary>
        /// An int here, while the Bravatec user ids use long; values past int range fail to
        /// deserialize.
        /// </summary>
        [JsonProperty("restaurantrakuserid")]
        public int RestauranTrakUserId
        {
            get => _restauranTrakUserId;
            set
            {
                _restauranTrakUserId = value;
                OnPropertyChanged("RestauranTrakUserId");
            }
        }

        /// <summary>
        /// The JSON key "cpluser" differs from the property name, so the payload field and this
        /// property cannot be matched by searching for one name.
        /// </summary>
        [JsonProperty("cpluser")]
        public long BravatecUser
        {
            get => _bravatecUser;
            set
            {
                _bravatecUser = value;
                OnPropertyChanged("BravatecUser");
            }
        }

        [JsonProperty("firstname")]
        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        [JsonProperty("lastname")]
        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                OnPropertyChanged("LastName");
            }
        }
    }
}
