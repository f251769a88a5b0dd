/*
 * A Grid that keeps the DataManager and the AppraisalQuestion passed to its constructor. It adds
 * no children, and the internal QuestionData property reads and replaces the stored question.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class AppraisalQuestion : Grid
    {
        private DataManager DataManager;
        private AppraisalQuestion aq_QuestionData;
        internal AppraisalQuestion QuestionData { get => aq_QuestionData; set => aq_QuestionData = value; }

        public AppraisalQuestion(DataManager dataManager, AppraisalQuestion QuestionData)
        {
            DataManager = dataManager;
            aq_QuestionData = QuestionData;
        }
    }
}
