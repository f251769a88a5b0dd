/*
 * Pairs a permission id with the id of the object it applies to. Both are longs that start at 0
 * when no value is set, and each setter raises OnPropertyChanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Campus{
    public class Journey_Object_Permission : NotifyChangedProperty
    {
        #region "Variables"

        private long _id = 0;
        private long _onObjectId = 0;

        #endregion

        public Journey_Object_Permission() { }

        #region "Interface Methods"

        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }  
            set { _id = value; OnPropertyChanged("Id"); } 
        }

        /// <summary>
        /// Read and written under the JSON key "onObjectId", while change notifications use the C#
        /// name "On_Object_Id".
        /// </summary>
        [JsonProperty("onObjectId")]
        public long On_Object_Id
        {
            get { return _onObjectId; }  
            set { _onObjectId = value; OnPropertyChanged("On_Object_Id"); } 
        }

        #endregion
    }
}
