/*
 * Records that a user completed a product, holding the multi-user id, the multi id, the product id
 * and the completion date. Each is keyed in PascalCase, and each setter calls OnPropertyChanged
 * after storing its value.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public partial class CourseCompleterModel : NotifyChangedProperty
    {

        private int _multiUserId = default(int);
        private int _multiId = default(int);
        private int _productId = default(int);
        /// <summary>
        /// CompleteDate is a non-nullable DateTime. An absent 'CompleteDate' reads as
        /// DateTime.MinValue, and a JSON null for it makes Newtonsoft throw.
        /// </summary>
        private DateTime _completeDate = default(DateTime);


        [JsonProperty("MultiUserId")]
        public int MultiUserId
        {
            get { return _multiUserId; }
            set
            {
                _multiUserId = value;
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("MultiId")]
        public int MultiId
        {
            get { return _multiId; }
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("ProductId")]
        public int ProductId
        {
            get { return _productId; }
            set
            {
                _productId = value;
                OnPropertyChanged("ProductId");
            }
        }

        [JsonProperty("CompleteDate")]
        public DateTime CompleteDate
        {
            get { return _completeDate; }
            set
            {
                _completeDate = value;
                OnPropertyChanged("CompleteDate");
            }
        }
    }
}
