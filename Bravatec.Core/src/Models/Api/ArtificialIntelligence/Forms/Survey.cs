/*
 * Carries the lowest and highest number of questions for a survey form request. Newtonsoft.Json
 * serializes them as minquestions and maxquestions, and each setter raises a change notification
 * through the inherited OnPropertyChanged.
 */
using Bravatec.Core.Interfaces.Api;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Forms
{
    public class Survey : Base
    {
        #region Private Property
        /// <summary>
        /// Set how many questions to return min
        /// </summary>
        private int _minquestions;
        /// <summary>
        /// Set the max number of questions
        /// </summary>
        private int _maxquestions;
        #endregion

        #region Public Properties
        /// <summary>
        /// Being a non-nullable int, this is always written when serialized, so an unset value goes
        /// out as 0.
        /// </summary>
        [JsonProperty("minquestions", NullValueHandling = NullValueHandling.Ignore)]
        public int MinQuestions
        {
            get => _minquestions;
            set
            {
                _minquestions = value;
                OnPropertyChanged(nameof(MinQuestions));
            }
        }
        /// <summary>
        /// Likewise always serialized, and nothing here keeps it at or above MinQuestions.
        /// </summary>
        [JsonProperty("maxquestions", NullValueHandling = NullValueHandling.Ignore)]
        public int MaxQuestions
        {
            get => _maxquestions;
            set
            {
                _maxquestions = value;
                OnPropertyChanged(nameof(MaxQuestions));
            }
        }
        #endregion
    }
}
