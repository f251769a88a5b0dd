/*
 * Describes one quiz question as it is sent to and received from the API: identifiers, text, image
 * data, answer options and flags. Every setter stores the value first and then calls
 * OnPropertyChanged with the property name, so a handler that reads the property already sees the
 * new value. Each JSON mapping uses DefaultValueHandling.Ignore. Every property is nullable or a
 * reference type, so its default is null. Unset fields are therefore left out of serialized
 * output, while false, zero or empty strings are still written.
 */
namespace Bravatec.Core.Models.Api.Quiz
{
    using Interfaces = Bravatec.Core.Interfaces;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    public class Question : NotifyChangedProperty, Interfaces.Api.IItem
    {
        /// <summary>
        /// Backing fields start as null, which means "not set" and keeps the matching key out of
        /// serialized JSON.
        /// </summary>
        private Int64? _id;
        private Int64? _roundId;
        private string _title;
        private string _description;
        private Boolean? _image;
        private string _imageUrl;
        private string[] _options;
        private string _answer;
        private Boolean? _active;
        private Boolean? _mandatory;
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
        /// Serialized under the lowercase key "roundid", unlike the camel-case keys nearby, so
        /// payloads must use that exact spelling.
        /// </summary>
        [JsonProperty("roundid", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Int64? RoundId
        {
            get { return _roundId; }
            set
            {
                _roundId = value;
                OnPropertyChanged(nameof(RoundId));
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
        /// A nullable flag kept apart from ImageUrl; the two are assigned independently and neither
        /// setter touches the other.
        /// </summary>
        [JsonProperty("image", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Boolean? Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }
        [JsonProperty("imageUrl", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                _imageUrl = value;
                OnPropertyChanged(nameof(ImageUrl));
            }
        }
        /// <summary>
        /// Replacing the whole array raises a notification, but changing an element in place does
        /// not go through this setter and raises none.
        /// </summary>
        [JsonProperty("options", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] Options
        {
            get { return _options; }
            set
            {
                _options = value;
                OnPropertyChanged(nameof(Options));
            }
        }
        [JsonProperty("answer", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string Answer
        {
            get { return _answer; }
            set
            {
                _answer = value;
                OnPropertyChanged(nameof(Answer));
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
        [JsonProperty("mandatory", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public Boolean? Mandatory
        {
            get { return _mandatory; }
            set
            {
                _mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
            }
        }
        /// <summary>
        /// A nullable int, so an explicit Order of 0 differs from the null default and is still
        /// written to JSON.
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
