/*
 * Describes one appraisal question row: its place in a section, its text, its type data and the
 * rating scales offered for it. Newtonsoft.Json serializes it, and because the file has no using
 * for that namespace, every attribute names Newtonsoft.Json.JsonProperty in full. Scalar
 * properties follow the same store-then-notify setter pattern as the other table models. The
 * ratings list is the only member that holds nested objects, and Newtonsoft fills it from the
 * appraisalquestionratings array.
 */
using System.Collections.Generic;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class AppraisalQuestions : NotifyChangedProperty
    {
        private int _appraisalQuestionId;
        /// <summary>
        /// AppraisalId and AppraisalSectionId are plain ints. Nothing here checks that the section
        /// belongs to the same appraisal.
        /// </summary>
        private int _appraisalId;

        private int _appraisalSectionId;

        /// <summary>
        /// Only a sort key. Nothing keeps values unique or gapless, so two questions with order 3
        /// are both accepted, and an absent key yields 0.
        /// </summary>
        private int _questionOrder;

        private string _title;

        private string _description;

        /// <summary>
        /// QuestionType, Target, QuestionParameters and Mandatory are all raw strings. Any parsing,
        /// such as reading Mandatory as a flag, happens in the code that consumes them.
        /// </summary>
        private string _questionType;

        private string _target;

        private string _questionParameters;

        private string _mandatory;

        /// <summary>
        /// Null when the key is absent or null. A value is not checked to name an existing
        /// question, or to differ from this question's own id.
        /// </summary>
        private int? _linkedQuestionId;

        /// <summary>
        /// Starts as null, not as an empty list. Readers must check for null when the JSON had no
        /// appraisalquestionratings key.
        /// </summary>
        private List<AppraisalQuestionRatings> _appraisalQuestionRatings;

        #region Properties
        [Newtonsoft.Json.JsonProperty("appraisalquestionid")]
        public int AppraisalQuestionId
        {
            get => _appraisalQuestionId;
            set
            {
                _appraisalQuestionId = value;
                OnPropertyChanged(nameof(AppraisalQuestionId));
            }
        }

        [Newtonsoft.Json.JsonProperty("appraisalid")]
        public int AppraisalId
        {
            get => _appraisalId;
            set
            {
                _appraisalId = value;
                OnPropertyChanged(nameof(AppraisalId));
            }
        }

        [Newtonsoft.Json.JsonProperty("appraisalsectionid")]
        public int AppraisalSectionId
        {
            get => _appraisalSectionId;
            set
            {
                _appraisalSectionId = value;
                OnPropertyChanged(nameof(AppraisalSectionId));
            }
        }

        [Newtonsoft.Json.JsonProperty("questionorder")]
        public int QuestionOrder
        {
            get => _questionOrder;
            set
            {
                _questionOrder = value;
                OnPropertyChanged(nameof(QuestionOrder));
            }
        }

        [Newtonsoft.Json.JsonProperty("title")]
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [Newtonsoft.Json.JsonProperty("description")]
        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        [Newtonsoft.Json.JsonProperty("questiontype")]
        public string QuestionType
        {
            get => _questionType;
            set
            {
                _questionType = value;
                OnPropertyChanged(nameof(QuestionType));
            }
        }

        [Newtonsoft.Json.JsonProperty("target")]
        public string Target
        {
            get => _target;
            set
            {
                _target = value;
                OnPropertyChanged(nameof(Target));
            }
        }

        [Newtonsoft.Json.JsonProperty("questionparameters")]
        public string QuestionParameters
        {
            get => _questionParameters;
            set
            {
                _questionParameters = value;
                OnPropertyChanged(nameof(QuestionParameters));
            }
        }

        [Newtonsoft.Json.JsonProperty("mandatory")]
        public string Mandatory
        {
            get => _mandatory;
            set
            {
                _mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
            }
        }

        [Newtonsoft.Json.JsonProperty("linkedquestionid")]
        public int? LinkedQuestionId
        {
            get => _linkedQuestionId;
            set
            {
                _linkedQuestionId = value;
                OnPropertyChanged(nameof(LinkedQuestionId));
            }
        }

        /// <summary>
        /// The rating scales offered for the question, one entry each.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("appraisalquestionratings")]
        public List<AppraisalQuestionRatings> AppraisalQuestionRatings
        {
            get => _appraisalQuestionRatings;
            // Only replacing the whole list calls OnPropertyChanged. Adding to or removing from
            // the existing List never passes through this setter, so no notification follows.
            set
            {
                _appraisalQuestionRatings = value;
                OnPropertyChanged(nameof(AppraisalQuestionRatings));
            }
        }
        #endregion
    }
}
