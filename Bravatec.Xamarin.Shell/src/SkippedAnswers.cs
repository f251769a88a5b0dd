using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A survey question skipped unless a given question is answered with the chosen answer or one of the other answers.
    /// </summary>
    public class SkippedAnswers
    {
        public int QuestionId { get; set; }
        public string ChosenAnswer { get; set; }
        public List<string> OtherAnswers { get; set; } = new List<string>();
        public int SkippedQuestionId { get; set; }
    }
}
