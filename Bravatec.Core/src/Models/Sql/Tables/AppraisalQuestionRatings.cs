namespace Bravatec.Core.Models.Sql.Tables
{
    /// <summary>
    /// A rating scale of an appraisal question. Rating is one "::::"-separated string: the number
    /// of buttons, the colour, then the descriptions.
    /// </summary>
    public class AppraisalQuestionRatings : NotifyChangedProperty
    {
        private string _rating;

        [Newtonsoft.Json.JsonProperty("rating")]
        public string Rating
        {
            get => _rating;
            set
            {
                _rating = value;
                OnPropertyChanged(nameof(Rating));
            }
        }
    }
}
