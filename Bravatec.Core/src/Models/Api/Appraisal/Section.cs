/*
 * An appraisal section implementing IItem. It holds an id, a name, the owning Appraisal, an
 * introduction, its questions and an order. Each setter stores the value and then notifies. Every
 * member uses DefaultValueHandling.Include, so nulls are written out.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Section : NotifyChangedProperty, IItem
    {
        private long? _id;
        private Appraisal _apprasial;
        private List<Question> _questions;
        private int? _order;

        [JsonProperty("id", DefaultValueHandling = DefaultValueHandling.Include)]
        public long? Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }

        /// <summary>
        /// Name and Introduction are backed by private auto-properties instead of fields. They
        /// behave the same way as fields, and Newtonsoft skips them because they are private and
        /// carry no attribute.
        /// </summary>
        private string _name { get; set; }
        [JsonProperty("name", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// The property is spelled Apprasial in C# while the JSON key is appraisal, so code must
        /// use the property's spelling.
        /// </summary>
        [JsonProperty("appraisal", DefaultValueHandling = DefaultValueHandling.Include)]
        public Appraisal Apprasial
        {
            get => _apprasial;
            set
            {
                _apprasial = value;
                OnPropertyChanged(nameof(Apprasial));
            }
        }

        private string _introduction { get; set; }
        [JsonProperty("introduction", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Introduction
        {
            get => _introduction;
            set
            {
                _introduction = value;
                OnPropertyChanged(nameof(Introduction));
            }
        }

        /// <summary>
        /// Not initialized, so it is null until it is set. Each Question can point back here
        /// through its Section, which forms a loop when both sides are filled.
        /// </summary>
        [JsonProperty("questions", DefaultValueHandling = DefaultValueHandling.Include)]
        public List<Question> Questions
        {
            get => _questions;
            set
            {
                _questions = value;
                OnPropertyChanged(nameof(Questions));
            }
        }

        [JsonProperty("order", DefaultValueHandling = DefaultValueHandling.Include)]
        public int? Order
        {
            get => _order;
            set
            {
                _order = value;
                OnPropertyChanged(nameof(Order));
            }
        }
    }
}
