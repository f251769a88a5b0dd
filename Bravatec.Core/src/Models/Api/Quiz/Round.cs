/*
 * Models one round of a quiz, linked to it through QuizId, with a title, date window, description,
 * optional intro video, active flag and display order. Every setter stores the new value and then
 * calls OnPropertyChanged with the property's name. All keys use DefaultValueHandling.Ignore.
 * Because each property is nullable or a reference type, only null values are dropped from
 * serialized JSON.
 */
namespace Bravatec.Core.Models.Api.Quiz
{
    using Interfaces = Bravatec.Core.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Media = Bravatec.Core.Models.Api.Media;

    public class Round : NotifyChangedProperty, Interfaces.Api.IItem
    {
        private Int64? _id;
        private Int64? _quizId;
        private string _title;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private string _description;
        /// <summary>
        /// The intro video is the Item type from the Media namespace, reached through the alias
        /// qualifier Media::, and serializes as a nested JSON object.
        /// </summary>
        private Media::Item _introVideo;

        private Boolean? _active;
        private int? _order;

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

        /// <summary>
        /// Serialized under the lowercase key "quizid", matching the lowercase "roundid" used by
        /// Question.
        /// </summary>
        [JsonProperty("quizid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Int64? QuizId
        {
            get { return _quizId; }
            set
            {
                _quizId = value;
                OnPropertyChanged(nameof(QuizId));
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

        /// <summary>
        /// StartDate and EndDate are set independently. No check here keeps EndDate after
        /// StartDate, and either one may be null.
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
        [JsonProperty("endDate", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }
        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        /// <summary>
        /// Assigning a new Item raises a notification here, but edits to the existing Item's own
        /// properties do not pass through this setter.
        /// </summary>
        [JsonProperty("introVideo", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Media::Item IntroVideo
        {
            get { return _introVideo; }
            set
            {
                _introVideo = value;
                OnPropertyChanged(nameof(IntroVideo));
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
        /// Nullable, so an Order of 0 is still serialized while a null Order is omitted.
        /// </summary>
        [JsonProperty("order", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int? Order
        {
            get { return _order; }
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));

            }
        }
    }
}
