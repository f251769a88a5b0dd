/*
 * Carries one entry of a reset history: a long record id, a long course id with a course type
 * string, a name, an action date, who performed the reset, and an Order_By integer. Each setter
 * stores the value and calls OnPropertyChanged with the property's name. The JsonProperty keys
 * repeat the underscore-style names exactly.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Admin
{
    public class AdminResetHistory : NotifyChangedProperty
    {
        /// <summary>
        /// Id and Course_Id are long, so values beyond the int range deserialize without overflow,
        /// unlike the int ids in the other admin models here.
        /// </summary>
        private long _id = default(long);
        private long _course_Id = default(long);
        private string _course_Type = default(string);
        private string _name = default(string);
        /// <summary>
        /// Left unset, Action_Date stays at DateTime.MinValue rather than null, because DateTime is
        /// a value type.
        /// </summary>
        private DateTime _action_Date = default(DateTime);
        private string _reset_By = default(string);
        private int _order_By = default(int);


        [JsonProperty("Id")]
        public long Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("Course_Id")]
        public long Course_Id
        {
            get { return _course_Id; }
            set
            {
                _course_Id = value;
                OnPropertyChanged("Course_Id");
            }
        }

        [JsonProperty("Course_Type")]
        public string Course_Type
        {
            get { return _course_Type; }
            set
            {
                _course_Type = value;
                OnPropertyChanged("Course_Type");
            }
        }

        [JsonProperty("Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [JsonProperty("Action_Date")]
        public DateTime Action_Date
        {
            get { return _action_Date; }
            set
            {
                _action_Date = value;
                OnPropertyChanged("Action_Date");
            }
        }

        [JsonProperty("Reset_By")]
        public string Reset_By
        {
            get { return _reset_By; }
            set
            {
                _reset_By = value;
                OnPropertyChanged("Reset_By");
            }
        }

        [JsonProperty("Order_By")]
        public int Order_By
        {
            get { return _order_By; }
            set
            {
                _order_By = value;
                OnPropertyChanged("Order_By");
            }
        }
    }
}
