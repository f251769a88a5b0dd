/*
 * Pairs a permission id with the id of the object it covers, using the JSON keys "id" and
 * "onObjectId". Each starts at 0, and each setter raises OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus{
    public class Object_Permission : NotifyChangedProperty
    {
        #region "Variables"

        private long _id = 0;
        private long _onObjectId = 0;

        #endregion

        public Object_Permission() { }

        #region "Interface Methods"

        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }  
            set { _id = value; OnPropertyChanged("Id"); } 
        }

        [JsonProperty("onObjectId")]
        public long On_Object_Id
        {
            get { return _onObjectId; }  
            set { _onObjectId = value; OnPropertyChanged("On_Object_Id"); } 
        }

        #endregion
    }
}
