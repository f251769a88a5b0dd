using System.Collections.Generic;
using Bravatec.Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The quiz's answer feedback, its lookup texts and the round durations (/v1/quiz/QuestionFeedbackPlusRoundDuration).
    /// </summary>
    public class QuizFeedbackkRoundDuration
    {
        public List<Generic_Configuration> l_Lookup { get; set; } = new List<Generic_Configuration>();
        public List<Generic_Configuration> l_AllFeedback { get; set; } = new List<Generic_Configuration>();
        public List<Generic_Configuration> l_ConfigDuration { get; set; } = new List<Generic_Configuration>();
    }
}
