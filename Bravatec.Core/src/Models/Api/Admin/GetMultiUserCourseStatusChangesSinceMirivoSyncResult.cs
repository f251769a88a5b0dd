/*
 * Holds one course-status row for a multi user: a product id, a custom course id, a status string
 * and a completion percentage. Its JSON keys match the property names exactly, and each setter
 * stores its value and then calls OnPropertyChanged with that same name.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class GetMultiUserCourseStatusChangesSinceMirivoSyncResult : NotifyChangedProperty
    {

        private int _multiUserId;
        private int _productId;
        private int _customCourseId;
        /// <summary>
        /// CurrentStatus is free text; this class enforces no set of allowed values.
        /// </summary>
        private string _currentStatus;
        /// <summary>
        /// PercentageComplete is a double kept exactly as received: nothing here limits its range
        /// or derives it from other fields, so a value such as 150 or -1 is stored unchanged.
        /// </summary>
        private double _percentageComplete;

        [JsonProperty("MultiUserId")]
        public int MultiUserId
        {
            get => _multiUserId;
            set
            {
                _multiUserId = value; 
                OnPropertyChanged("MultiUserId");
            }
        }

        [JsonProperty("ProductId")]
        public int ProductId
        {
            get => _productId; 
            set
            {
                _productId = value; 
                OnPropertyChanged("ProductId");
            }
        }

        [JsonProperty("CustomCourseId")]
        public int CustomCourseId
        {
            get => _customCourseId; 
            set
            {
                _customCourseId = value; 
                OnPropertyChanged("CustomCourseId");
            }
        }

        [JsonProperty("CurrentStatus")]
        public string CurrentStatus
        {
            get => _currentStatus; 
            set
            {
                _currentStatus = value; 
                OnPropertyChanged("CurrentStatus");
            }
        }

        [JsonProperty("PercentageComplete")]
        public double PercentageComplete
        {
            get => _percentageComplete; 
            set
            {
                _percentageComplete = value; 
                OnPropertyChanged("PercentageComplete");
            }
        }
    }
}
