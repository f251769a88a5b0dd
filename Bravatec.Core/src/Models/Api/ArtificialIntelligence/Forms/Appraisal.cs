/*
 * Adds minimum and maximum question counts to the request fields of Forms.Base, which are input,
 * topic, audience, maxLength and stream.
 */
using System;

using Newtonsoft.Json;

namespace Bravatec.Core.Models.Api.ArtificialIntelligence.Forms
{
    public class Appraisal : Base
    {
        /// <summary>
        /// Both counts are non-nullable Int32, so Ignore never drops them and an unset value is
        /// written as 0. No code here checks that MinQuestions is at most MaxQuestions.
        /// </summary>
        private int _minquestions;

        [JsonProperty("minquestions", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 MinQuestions
        {
            get { return _minquestions; }
            set { _minquestions = value; OnPropertyChanged("MinQuestions"); }
        }

        private int _maxquestions;

        [JsonProperty("maxquestions", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 MaxQuestions
        {
            get { return _maxquestions; }
            set { _maxquestions = value; OnPropertyChanged("MaxQuestions"); }
        }

    }
}
