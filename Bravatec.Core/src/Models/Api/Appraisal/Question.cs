/*
 * An appraisal question implementing IItem. It holds a title and description, its owning Section,
 * a target, a mandatory value kept as a string, a question type, an optional link to another
 * question, free-form parameters and an order. Every member is marked
 * DefaultValueHandling.Include, so nulls and defaults are written rather than omitted. Section and
 * Question refer to each other, so a question whose Section lists that same question forms a loop,
 * which Newtonsoft reports as an error by default.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.Appraisal
{
    public class Question : NotifyChangedProperty, IItem
    {
        private long? _id;
        private string _title;
        private string _description;
        private Section _section;
        private string _target;
        private string _mandatory;
        private string _questionType;
        private long? _linkedQuestionId;
        private string _questionParameters;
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

        [JsonProperty("title", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [JsonProperty("description", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Holds the whole Section object, not just its id, so writing a question also writes its
        /// section, including that section's question list.
        /// </summary>
        [JsonProperty("section", DefaultValueHandling = DefaultValueHandling.Include)]
        public Section Section
        {
            get => _section;
            set
            {
                _section = value;
                OnPropertyChanged(nameof(Section));
            }
        }

        [JsonProperty("target", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Target
        {
            get => _target;
            set
            {
                _target = value;
                OnPropertyChanged(nameof(Target));
            }
        }

        /// <summary>
        /// Mandatory is a string, not a bool, and its value is passed through as given.
        /// </summary>
        [JsonProperty("mandatory", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Mandatory
        {
            get => _mandatory;
            set
            {
                _mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
            }
        }

        [JsonProperty("questiontype", DefaultValueHandling = DefaultValueHandling.Include)]
        public string QuestionType
        {
            get => _questionType;
            set
            {
                _questionType = value;
                OnPropertyChanged(nameof(QuestionType));
            }
        }

        /// <summary>
        /// Nullable id of another question. When there is no link, the value is null and is written
        /// as null.
        /// </summary>
        [JsonProperty("linkedquestionid", DefaultValueHandling = DefaultValueHandling.Include)]
        public long? LinkedQuestionId
        {
            get => _linkedQuestionId;
            set
            {
                _linkedQuestionId = value;
                OnPropertyChanged(nameof(LinkedQuestionId));
            }
        }

        /// <summary>
        /// An opaque string whose format this class never reads or checks.
        /// </summary>
        [JsonProperty("questionparameters", DefaultValueHandling = DefaultValueHandling.Include)]
        public string QuestionParameters
        {
            get => _questionParameters;
            set
            {
                _questionParameters = value;
                OnPropertyChanged(nameof(QuestionParameters));
            }
        }

        /// <summary>
        /// Nullable, so an unset position stays null instead of becoming zero.
        /// </summary>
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
