/*
 * Carries a quiz's header data between the app and the API: title, type, introduction, prize
 * settings, date range and active flag. Each setter assigns its backing field and then calls
 * OnPropertyChanged, so bindings refresh on every assignment. Two null rules are mixed here. Most
 * keys use DefaultValueHandling.Ignore. Introduction, PrizeAreaEnabled and Prize use
 * NullValueHandling.Ignore, which also skips null JSON values when reading, so an existing value
 * is kept.
 */
namespace Bravatec.Core.Models.Api.Quiz
{
    using Interfaces = Bravatec.Core.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.Runtime.CompilerServices;
    public class Quiz : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private Int64? _id;
        private string _title;
        private string _type;
        private string _introduction;

        /// <summary>
        /// PrizeAreaEnabled and Prize are separate properties; a Prize object can be present while
        /// the flag is false or null, and the setters do not link them.
        /// </summary>
        private Boolean? _prizeAreaEnabled;
        private Prize _prize;

        private DateTime? _startDate;
        private DateTime? _closeDate;
        private Boolean? _active;
        private DateTime? _createDate;


        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Int64? Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        [JsonProperty("title", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        [JsonProperty("type", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        /// <summary>
        /// With NullValueHandling.Ignore, a JSON "introduction": null leaves the current text
        /// unchanged on deserialization instead of clearing it. A null value is also not written on
        /// serialization.
        /// </summary>
        [JsonProperty("introduction", NullValueHandling = NullValueHandling.Ignore)]
        public string Introduction
        {
            get { return _introduction; }
            set
            {
                _introduction = value;
                OnPropertyChanged(nameof(Introduction));
            }
        }

        [JsonProperty("prizeAreaEnabled", NullValueHandling = NullValueHandling.Ignore)]
        public Boolean? PrizeAreaEnabled
        {
            get { return _prizeAreaEnabled; }
            set
            {
                _prizeAreaEnabled = value;
                OnPropertyChanged(nameof(PrizeAreaEnabled));
            }
        }
        [JsonProperty("prize", NullValueHandling = NullValueHandling.Ignore)]
        public Prize Prize
        {
            get { return _prize; }
            set
            {
                _prize = value;
                OnPropertyChanged(nameof(Prize));
            }
        }
        /// <summary>
        /// The default of DateTime? is null, so only an unset date is omitted; a non-null
        /// DateTime.MinValue is still written.
        /// </summary>
        [JsonProperty("startDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? StartDate
        {
            get { return _startDate; }
            set
            {
                _startDate = value;
                OnPropertyChanged(nameof(StartDate));
            }
        }
        [JsonProperty("closeDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CloseDate
        {
            get { return _closeDate; }
            set
            {
                _closeDate = value;
                OnPropertyChanged(nameof(CloseDate));
            }
        }
        [JsonProperty("active", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Boolean? Active
        {
            get { return _active; }
            set
            {
                _active = value;
                OnPropertyChanged(nameof(Active));
            }
        }
        /// <summary>
        /// Nothing in this class fills CreateDate; it holds whatever the JSON or a caller supplies.
        /// </summary>
        [JsonProperty("createDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? CreateDate
        {
            get { return _createDate; }
            set
            {
                _createDate = value;
                OnPropertyChanged(nameof(CreateDate));
            }
        }
    }
}
