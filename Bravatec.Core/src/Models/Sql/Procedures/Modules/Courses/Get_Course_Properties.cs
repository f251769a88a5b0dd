/*
 * Holds one name and value pair for a course, keyed by Id and Type_Id, in properties that call the
 * inherited OnPropertyChanged after each set. NullValueHandling.Ignore keeps nulls out of written
 * JSON and makes a JSON null leave a property unchanged.
 */
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Modules.Courses
{
    public class Get_Course_Properties : NotifyChangedProperty 
    {
        #region Variables

        private long _Id;
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)] public long Id
        {
            get { return _Id; }
            set { _Id = value;  OnPropertyChanged("Id"); }
        }

        private int _Type_Id;
        [JsonProperty("type_id", NullValueHandling = NullValueHandling.Ignore)] public int Type_Id
        {
            get { return _Type_Id; }
            set { _Type_Id = value; OnPropertyChanged("Type_Id"); }
        }

        private string _Name;
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)] public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        private string _Value;
        /// <summary>
        /// Stored as a string whatever it holds, so any conversion to a number or a date is left to
        /// the caller.
        /// </summary>
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)] public string Value
        {
            get { return _Value; }
            set { _Value = value; OnPropertyChanged("Value"); }
        }
        #endregion

    }
}
