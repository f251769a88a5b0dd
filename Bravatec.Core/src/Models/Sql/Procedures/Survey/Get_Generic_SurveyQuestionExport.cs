/*
 * Extends GenericSurveyQuestion with the order of the question's section, so an export row carries
 * it alongside the base columns; the setter stores the value and then calls OnPropertyChanged.
 */
using Bravatec.Core.Models.Sql.Tables;
using Newtonsoft.Json;

namespace Bravatec.Core.Models.Sql.Procedures.Survey
{
    public class Get_Generic_SurveyQuestionExport : GenericSurveyQuestion
    {
        #region Variables

        private int _sectionorder;
        #endregion

        #region Properties

        /// <summary>
        /// A plain int, so with no value in the JSON it stays 0.
        /// </summary>
        [JsonProperty("sectionorder")]
        public int SectionOrder
        {
            get => _sectionorder;
            set
            {
                _sectionorder = value;
                OnPropertyChanged("SectionOrder");
            }
        }
        #endregion
    }

}
