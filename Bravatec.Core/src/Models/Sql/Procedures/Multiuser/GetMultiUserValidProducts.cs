/*
 * Models a product id with its current status, read by Newtonsoft.Json from the keys currentstatus
 * and productid, and calls OnPropertyChanged with the property name after each set.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Multiuser
{
    public class GetMultiUserValidProducts : NotifyChangedProperty
    {
        #region --Fields--

        private string _currentStatus;
        private int _productId;

        #endregion

        #region --Constructors--


        #endregion

        #region --Public Properties--

        [JsonProperty("currentstatus")]
        public string CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                _currentStatus = value;
                OnPropertyChanged("CurrentStatus");
            }
        }


        [JsonProperty("productid")]
        public int ProductId
        {
            get { return _productId; }
            // Every assignment, even of an equal value, stores the value and then notifies. If the
            // productid key is absent, the field keeps its default of zero.
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        #endregion
    }
}
