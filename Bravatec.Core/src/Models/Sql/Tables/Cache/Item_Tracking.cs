/*
 * Records how many occurrences one object had on one date. The JSON key id binds to Object_Id, not
 * to a property named Id. Each setter stores the value and then calls OnPropertyChanged with the
 * property's name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Tables.Cache
{
    public class Item_Tracking : NotifyChangedProperty
    {
        private long? _object_id;
        /// <summary>
        /// Foreign key
        /// </summary>
        [JsonProperty("id")]
        public long? Object_Id
        {
            get => _object_id;
            set
            {
                _object_id = value;
                OnPropertyChanged(nameof(Object_Id));
            }
        }

        /// <summary>
        /// Non-nullable, so an unset date is DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _date;
        [JsonProperty("date")]
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// An int starting at zero; it is not incremented anywhere in this class.
        /// </summary>
        private int _occurances;
        [JsonProperty("occurances")]
        public int Occurances
        {
            get => _occurances;
            set
            {
                _occurances = value;
                OnPropertyChanged(nameof(Occurances));
            }
        }
    }
}
