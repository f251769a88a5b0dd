/*
 * Describes one appraisal as a JSON-mapped, change-notifying model: its name, start and end dates,
 * introduction text and video URL, year and term strings, totals of allocations and sections, and
 * its sign-off process, lookup and label values. Each setter stores its field and then passes the
 * property name to OnPropertyChanged. The members mix NullValueHandling.Ignore and
 * DefaultValueHandling.Ignore. For these nullable and string types, both settings drop a null
 * member when writing.
 */
using Newtonsoft.Json;
using System;
using Bravatec.Core.Interfaces.Api;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Appraisal : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _name;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private string _introduction;
        private string _year;
        private string _term;
        private string _introVideoUrl;
        private int? _total_allocations;
        private int? _total_Sections;
        private long? _signoff_processid;
        private long? _signoff_lookupid;
        private string _signoff;

        /// <summary>
        /// Id sets no per-property null handling, so an unset Id is written as null under the
        /// default serializer setting.
        /// </summary>
        [JsonProperty("id")]
        public long? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [JsonProperty("startdate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        [JsonProperty("enddate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Under DefaultValueHandling.Ignore an empty Introduction is still written, because only
        /// null is the default for string. Year, Term and IntroVideoURL work the same way.
        /// </summary>
        [JsonProperty("introduction", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Introduction
        {
            get { return _introduction; }
            set
            {
                _introduction = value;
                OnPropertyChanged("Introduction");
            }
        }

        [JsonProperty("year", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Year
        {
            get { return _year; }
            set
            {
                _year = value;
                OnPropertyChanged("Year");
            }
        }

        [JsonProperty("term", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Term
        {
            get { return _term; }
            set
            {
                _term = value;
                OnPropertyChanged("Term");
            }
        }

        [JsonProperty("introvideoURL", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string IntroVideoURL
        {
            get { return _introVideoUrl; }
            set
            {
                _introVideoUrl = value;
                OnPropertyChanged("IntroVideoURL");
            }
        }

        /// <summary>
        /// The JSON keys are not uniform: "total_allocations" keeps its underscore, while
        /// Total_Sections maps to "totalsections". A payload has to use those spellings for the
        /// values to land here.
        /// </summary>
        [JsonProperty("total_allocations", NullValueHandling = NullValueHandling.Ignore)]
        public int? Total_Allocations
        {
            get { return _total_allocations; }
            set
            {
                _total_allocations = value;
                OnPropertyChanged("Total_Allocations");
            }
        }

        [JsonProperty("totalsections", NullValueHandling = NullValueHandling.Ignore)]
        public int? Total_Sections
        {
            get { return _total_Sections; }
            set
            {
                _total_Sections = value;
                OnPropertyChanged("Total_Sections");
            }
        }

        /// <summary>
        /// For these long? members, DefaultValueHandling.Ignore skips only null, since null is the
        /// default of long?. A value of 0 is therefore still written, for example SignOff_ProcessId
        /// = 0 gives "signoff_processid": 0.
        /// </summary>
        [JsonProperty("signoff_processid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? SignOff_ProcessId
        {
            get { return _signoff_processid; }
            set
            {
                _signoff_processid = value;
                OnPropertyChanged("SignOff_ProcessId");
            }
        }

        [JsonProperty("signoff_lookupid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long? SignOff_LookupId
        {
            get { return _signoff_lookupid; }
            set
            {
                _signoff_lookupid = value;
                OnPropertyChanged("SignOff_LookupId");
            }
        }

        [JsonProperty("signoff", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SignOff
        {
            get { return _signoff; }
            set
            {
                _signoff = value;
                OnPropertyChanged("SignOff");
            }
        }
    }
}
