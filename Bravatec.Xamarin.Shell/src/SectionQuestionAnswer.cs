/*
 * Bundles one survey section, question and answer into a holder whose three properties are set
 * independently.
 */
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    class SectionQuestionAnswer
    {
        public Generic_SurveySection currentSection { get; set; }
        public Generic_SurveyQuestion currentQuestion { get; set; }
        public Generic_SurveyAnswer currentAnswer { get; set; }
    }
}
