/*
 * Records one answer given in a quiz: the survey, question and round it belongs to, the chosen
 * answer, who gave it with their optional team and site, and whether it was correct.
 */
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// An answer given in a quiz round.
    /// </summary>
    public class QuizAnswer
    {
        public bool Correct { get; set; }
        public Generic_SurveyAnswer gsa { get; set; }
        public int MultiId { get; set; }
        public int RoundId { get; set; }
        public string RoundTitle { get; set; }
        public int? SiteId { get; set; }
        public int SurveyId { get; set; }
        public int SurveyQuestionId { get; set; }
        public int? TeamId { get; set; }
    }
}
