/*
 * Holds one object record: its id, multi id, title, type id, who created and last amended it and
 * when, and whether it is active. Newtonsoft.Json maps each property to the JsonProperty key of
 * the same name. Each setter stores the value and then calls OnPropertyChanged with that name.
 */
using System;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Admin
{
    public class Marshaller_Object : NotifyChangedProperty
    {
        private int _id;
        private int _multiId;
        private string _title;
        private int _type_Id;
        /// <summary>
        /// Create_Id is a long while Amend_Id is an int, so copying a creator id into Amend_Id
        /// needs an explicit cast. That cast overflows for values above int.MaxValue.
        /// </summary>
        private long _create_Id;
        /// <summary>
        /// Both dates are non-nullable, so a record never amended cannot carry null in Amend_Date;
        /// an absent key leaves DateTime.MinValue.
        /// </summary>
        private DateTime _create_Date;
        private int _amend_Id;
        private DateTime _amend_Date;
        /// <summary>
        /// Active is false on a new instance and when the JSON omits it.
        /// </summary>
        private bool _active;

        [JsonProperty("Id")]
        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("MultiId")]
        public int MultiId
        {
            get => _multiId;
            set
            {
                _multiId = value;
                OnPropertyChanged("MultiId");
            }
        }

        [JsonProperty("Title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("Type_Id")]
        public int Type_Id
        {
            get => _type_Id;
            set
            {
                _type_Id = value;
                OnPropertyChanged("Type_Id");
            }
        }

        [JsonProperty("Create_Id")]
        public long Create_Id
        {
            get => _create_Id;
            set
            {
                _create_Id = value;
                OnPropertyChanged("Create_Id");
            }
        }

        [JsonProperty("Create_Date")]
        public DateTime Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged("Create_Date");
            }
        }

        [JsonProperty("Amend_Id")]
        public int Amend_Id
        {
            get => _amend_Id;
            set
            {
                _amend_Id = value;
                OnPropertyChanged("Amend_Id");
            }
        }

        [JsonProperty("Amend_Date")]
        public DateTime Amend_Date
        {
            get => _amend_Date;
            set
            {
                _amend_Date = value;
                OnPropertyChanged("Amend_Date");
            }
        }

        [JsonProperty("Active")]
        public bool Active
        {
            get => _active;
            set
            {
                _active = value;
                OnPropertyChanged("Active");
            }
        }
    }
}
