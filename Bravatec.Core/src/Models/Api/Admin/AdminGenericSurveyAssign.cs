/*
 * Describes one survey assignment as JSON: the survey id, its title, a status text and how far it
 * is complete, with each setter reporting its change through the inherited OnPropertyChanged.
 */
namespace Bravatec.Core.Models.Api.Admin
{
    using Newtonsoft.Json;

    public class AdminGenericSurveyAssign : NotifyChangedProperty
    {
        private int _surveyId;
        private string _title;
        private string _status;
        /// <summary>
        /// A decimal with no range check, so any number the JSON holds, including a negative one or
        /// one above 100, is stored unchanged.
        /// </summary>
        private decimal _percentage_Complete;

        [JsonProperty(PropertyName = "SurveyId")]
        public int SurveyId
        {
            get => this._surveyId;
            set
            {
                this._surveyId = value;
                this.OnPropertyChanged("SurveyId");
            }
        }

        [JsonProperty(PropertyName = "Title")]
        public string Title
        {
            get => this._title;
            set
            {
                this._title = value;
                this.OnPropertyChanged("Title");
            }
        }

        [JsonProperty(PropertyName = "Status")]
        public string Status
        {
            get => this._status;
            set
            {
                this._status = value;
                this.OnPropertyChanged("Status");
            }
        }

        [JsonProperty(PropertyName = "Percentage_Complete")]
        public decimal Percentage_Complete
        {
            get => this._percentage_Complete;
            set
            {
                this._percentage_Complete = value;
                // This setter uses nameof, while the other three pass literal names.
                this.OnPropertyChanged(nameof(this.Percentage_Complete));
            }
        }
    }
}
