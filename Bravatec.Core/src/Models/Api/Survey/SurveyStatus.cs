/*
 * Models one survey's status: survey id, status text, assign id, creation date, completion
 * percentage, title, description, an optional live start and end date, an optional display type
 * and a multiuser id. Each setter stores the value and raises OnPropertyChanged with the C#
 * property name. All properties use NullValueHandling.Ignore, which only changes anything for the
 * strings and the Nullable<T> values; the ints, CreateDate and the decimal are written even at
 * their defaults.
 */
using Bravatec.Core;
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Api.Survey
{
    public class SurveyStatus : NotifyChangedProperty
    {

        /// <summary>
        /// The Nullable&lt;...&gt; backing fields let an absent live date or display type stay
        /// null.
        /// </summary>
        private int _SurveyId;

        private string _Status;

        private int _SurveyAssignId;

        private System.DateTime _CreateDate;

        private decimal _Percentage_Complete;

        private string _Title;

        private string _Description;

        private Nullable<System.DateTime> _LiveStartDate;

        private Nullable<System.DateTime> _LiveEndDate;

        private Nullable<int> _Display_Type;

        private int _Multiuserid;

        [JsonProperty("surveyid", NullValueHandling = NullValueHandling.Ignore)]
        public int SurveyId
        {
            get { return _SurveyId; }
            set
            {
                _SurveyId = value;
                OnPropertyChanged("SurveyId");
            }
        }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status
        {
            get { return _Status; }
            set
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Unlike its neighbours, this JSON key is Pascal case, "SurveyAssignId", and is written
        /// that way; reading matches keys case-insensitively.
        /// </summary>
        [JsonProperty("SurveyAssignId", NullValueHandling = NullValueHandling.Ignore)]
        public int SurveyAssignId
        {
            get { return _SurveyAssignId; }
            set
            {
                _SurveyAssignId = value;
                OnPropertyChanged("SurveyAssignId");
            }
        }

        /// <summary>
        /// CreateDate is a non-nullable DateTime, so an absent or null createDate leaves it at
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("createDate", NullValueHandling = NullValueHandling.Ignore)]
        public System.DateTime CreateDate
        {
            get { return _CreateDate; }
            set
            {
                _CreateDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        /// A decimal keeps the percentage without binary rounding, so 33.33 reads back as exactly
        /// 33.33. Whether the value runs from 0 to 1 or 0 to 100 is not fixed here.
        /// </summary>
        [JsonProperty("percentageComplete", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Percentage_Complete
        {
            get { return _Percentage_Complete; }
            set
            {
                _Percentage_Complete = value;
                OnPropertyChanged("Percentage_Complete");
            }
        }

        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                OnPropertyChanged("Title");
            }
        }

        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// LiveStartDate and LiveEndDate are set independently; nothing checks that the start
        /// precedes the end or that both are present.
        /// </summary>
        [JsonProperty("liveStartDate", NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<System.DateTime> LiveStartDate
        {
            get { return _LiveStartDate; }
            set
            {
                _LiveStartDate = value;
                OnPropertyChanged("LiveStartDate");
            }
        }

        [JsonProperty("liveEndDate", NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<System.DateTime> LiveEndDate
        {
            get { return _LiveEndDate; }
            set
            {
                _LiveEndDate = value;
                OnPropertyChanged("LiveEndDate");
            }
        }

        /// <summary>
        /// Display_Type is an int? written as Nullable&lt;int&gt;; a null value drops
        /// "display_Type" from written JSON.
        /// </summary>
        [JsonProperty("display_Type", NullValueHandling = NullValueHandling.Ignore)]
        public Nullable<int> Display_Type
        {
            get { return _Display_Type; }
            set
            {
                _Display_Type = value;
                OnPropertyChanged("Display_Type");
            }
        }

        /// <summary>
        /// The JSON key "multiuserid" binds to Multiuserid; as a plain int, 0 is written when
        /// unset.
        /// </summary>
        [JsonProperty("multiuserid", NullValueHandling = NullValueHandling.Ignore)]
        public int Multiuserid
        {
            get { return _Multiuserid; }
            set
            {
                _Multiuserid = value;
                OnPropertyChanged("Multiuserid");
            }
        }
    }
}
