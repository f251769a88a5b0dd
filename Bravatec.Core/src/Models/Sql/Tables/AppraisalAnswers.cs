/*
 * Holds one answer row as a property bag that Newtonsoft.Json maps to lowercase keys. Each
 * property stores into its private field and then passes its own name to the inherited
 * OnPropertyChanged, so anything reading the property during that call already sees the new value.
 * The type holds ids only and no references to question or assignment objects. Its
 * appraisalquestionid and appraisalassignid keys match the keys used on AppraisalQuestions and
 * AppraisalAssign.
 */
using Newtonsoft.Json;
using System;

namespace Bravatec.Core.Models.Sql.Tables
{
    public class AppraisalAnswers : NotifyChangedProperty
    {
        /// <summary>
        /// Nullable, unlike the other three ids. An absent or null key leaves it null, and because
        /// this attribute sets no NullValueHandling, Newtonsoft writes it back out as JSON null.
        /// </summary>
        private int? _appraisalAnswerId;

        /// <summary>
        /// Non-nullable ids become 0 when their key is absent. A JSON null for one of them makes
        /// Newtonsoft throw instead of storing 0.
        /// </summary>
        private int _appraisalQuestionId;

        private int _multiUserId;

        private int _appraisalAssignId;

        private string _answerValue;

        private string _comments;

        private int? _answerOveridden;

        private int? _amend_Id;

        private DateTime? _amend_Date;

        private int? _create_Id;

        private DateTime? _create_Date;

        #region Properties

        [JsonProperty("appraisalanswerid")]
        public int? AppraisalAnswerId
        {
            get => _appraisalAnswerId;
            // No equality check is made, so assigning the current value again still calls
            // OnPropertyChanged.
            set
            {
                _appraisalAnswerId = value;
                OnPropertyChanged(nameof(AppraisalAnswerId));
            }
        }

        [JsonProperty("appraisalquestionid")]
        public int AppraisalQuestionId
        {
            get => _appraisalQuestionId;
            set
            {
                _appraisalQuestionId = value;
                OnPropertyChanged(nameof(AppraisalQuestionId));
            }
        }

        [JsonProperty("multiuserid")]
        public int MultiUserId
        {
            get => _multiUserId;
            set
            {
                _multiUserId = value;
                OnPropertyChanged(nameof(MultiUserId));
            }
        }

        [JsonProperty("appraisalassignid")]
        public int AppraisalAssignId
        {
            get => _appraisalAssignId;
            set
            {
                _appraisalAssignId = value;
                OnPropertyChanged(nameof(AppraisalAssignId));
            }
        }

        /// <summary>
        /// Kept as free text whatever the question's type. Nothing here parses it or checks it
        /// against AppraisalQuestions.QuestionType.
        /// </summary>
        [JsonProperty("answervalue")]
        public string AnswerValue
        {
            get => _answerValue;
            set
            {
                _answerValue = value;
                OnPropertyChanged(nameof(AnswerValue));
            }
        }

        [JsonProperty("comments")]
        public string Comments
        {
            get => _comments;
            set
            {
                _comments = value;
                OnPropertyChanged(nameof(Comments));
            }
        }

        /// <summary>
        /// The spelling is the same in the property and in the JSON key. Renaming either one breaks
        /// round-tripping of JSON already stored under this key.
        /// </summary>
        [JsonProperty("answeroveridden")]
        public int? AnswerOveridden
        {
            get => _answerOveridden;
            set
            {
                _answerOveridden = value;
                OnPropertyChanged(nameof(AnswerOveridden));
            }
        }

        [JsonProperty("amend_id")]
        public int? Amend_Id
        {
            get => _amend_Id;
            set
            {
                _amend_Id = value;
                OnPropertyChanged(nameof(Amend_Id));
            }
        }

        [JsonProperty("amend_date")]
        public DateTime? Amend_Date
        {
            get => _amend_Date;
            set
            {
                _amend_Date = value;
                OnPropertyChanged(nameof(Amend_Date));
            }
        }

        [JsonProperty("create_id")]
        public int? Create_Id
        {
            get => _create_Id;
            set
            {
                _create_Id = value;
                OnPropertyChanged(nameof(Create_Id));
            }
        }

        [JsonProperty("create_date")]
        public DateTime? Create_Date
        {
            get => _create_Date;
            set
            {
                _create_Date = value;
                OnPropertyChanged(nameof(Create_Date));
            }
        }
        #endregion
    }
}
