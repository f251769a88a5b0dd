/*
 * Recomputes a talent-grid rating from the answers to two other questions and records it as a
 * pending answer. UpdateTalentRating finds the X and Y questions and reads their current answers,
 * preferring l_UpdatedAppraisalAnswers over l_AppraisalAnswers. It then finds the question's grid
 * inside sl and dims every cell whose column or row set rules out those answers. The first cell
 * left fully opaque supplies the label text that becomes the rating. That text is written to the
 * manager and/or employee answer of the first TalentRating question and passed to
 * AddToUpdateAppraisalAnswersList. Nothing changes when either question or either answer is
 * missing.
 */
namespace Bravatec.Xamarin.Shell
{
    using System;
    using System.Linq;
    using Bravatec.Xamarin.Forms.Menu;
    using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
    using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;
    using global::Xamarin.Forms;

    public partial class AppraisalsContent : MenuContainerPage
    {
        /// <summary>
        /// XQuestion and YQuestion are question ids carried as doubles; Convert.ToInt32 rounds them
        /// to the nearest integer, so 12.0 matches question 12, and an id that matches no question
        /// leaves the page untouched.
        /// </summary>
        private void UpdateTalentRating(AppraisalQuestions aqp, double XQuestion, double YQuestion)
        {
            AppraisalQuestions aqp_X = l_AppraisalQuestions.Find((AppraisalQuestions s) => s.AppraisalQuestionId == Convert.ToInt32(XQuestion));
            AppraisalQuestions aqp_Y = l_AppraisalQuestions.Find((AppraisalQuestions s) => s.AppraisalQuestionId == Convert.ToInt32(YQuestion));

            // QuestionParameters must hold at least one non-empty entry between ';' separators,
            // otherwise First throws.
            string s_Parameter = aqp.QuestionParameters.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).First();

            // The first entry is read as "<int>x<int>", so "4x3" gives i_X = 4 and i_Y = 3;
            // without a lowercase 'x', IndexOf returns -1 and Substring(0, -1) throws, and a
            // non-numeric part makes Convert.ToInt32 throw.
            int i_X = Convert.ToInt32(s_Parameter.Substring(0, s_Parameter.IndexOf("x", StringComparison.Ordinal)));
            int i_Y = Convert.ToInt32(s_Parameter.Substring(s_Parameter.IndexOf("x", StringComparison.Ordinal) + 1));

            AppraisalAnswers aa_X = null;
            AppraisalAnswers aa_Y = null;
            if ((aqp_X != null) && (aqp_Y != null))
            {
                // Only a Target of exactly "Employee" reads the employee's answers; any other
                // value, including one that merely contains "Employee", reads the answers stored
                // under ManagerAnswerMuid.
                if (aqp.Target == "Employee")
                {
                    // Pending edits in l_UpdatedAppraisalAnswers take priority, so an answer
                    // changed on screen but not yet saved drives the grid; the stored list is only
                    // a fallback.
                    aa_X = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_X.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));

                    if (aa_X == null)
                    {
                        aa_X = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_X.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));
                    }

                    aa_Y = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_Y.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));

                    if (aa_Y == null)
                    {
                        aa_Y = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_Y.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));
                    }
                }
                else
                {
                    aa_X = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_X.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));

                    if (aa_X == null)
                    {
                        aa_X = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_X.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));
                    }

                    aa_Y = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_Y.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));

                    if (aa_Y == null)
                    {
                        aa_Y = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aqp_Y.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));
                    }
                }

                // Both axes need an answer; if only one has been answered, the grid and the saved
                // rating stay as they are.
                if ((aa_X != null) && (aa_Y != null))
                {
                    string s_CurrentValue_X = aa_X.AnswerValue;
                    string s_CurrentValue_Y = aa_Y.AnswerValue;

                    Grid g_Talent = null;

                    // Grid updates happen only for TalentRating questions; for any other type
                    // g_Talent stays null, and the rating steps below are skipped as well.
                    if (aqp.QuestionType == "TalentRating")
                    {
                        foreach (Grid child in sl.Children.Where((View w) => w is Grid))
                        {
                            // Outer grids are matched by the part of ClassId after its first six
                            // characters, which must equal the question id; a non-null ClassId
                            // shorter than six characters makes Substring throw. The first inner
                            // Grid is taken as the cell grid, and First throws if the matched grid
                            // has none.
                            if ((child.ClassId != null) && (aqp.AppraisalQuestionId.ToString() == child.ClassId.Substring(6)))
                            {
                                g_Talent = (Grid)child.Children.Where((View f) => f is Grid).First();

                                break;
                            }
                        }

                        if (g_Talent != null)
                        {
                            // A cell named bv_TalentC_R stays fully opaque only when neither
                            // answer falls in its dimmed set; otherwise it is faded to 0.3. From
                            // the sets below, column 0 keeps X "0" or "1",
                            // and columns 1, 2 and 3 keep X "2", "3" and
                            // "4". Row 0 keeps Y "0", and rows 1, 2 and 3 keep Y "2", "3" and "4".
                            // For example, X = "3" and Y = "2" leaves only bv_Talent2_1 opaque.
                            foreach (BoxView child in g_Talent.Children.Where((View w) => w is BoxView))
                            {
                                if (child.ClassId == "bv_Talent0_0")
                                {
                                    // Y "0" is in none of the row sets, so it leaves every row
                                    // opaque, while Y "1" is missing only from row 0's set; X "0"
                                    // and "1" both select column 0. An answer outside "0" to "4",
                                    // or null, matches no set and leaves its whole axis opaque.
                                    child.Opacity = ((new String[] { "2", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "2", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent1_0")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "2", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent2_0")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "2", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent0_1")
                                {
                                    child.Opacity = ((new String[] { "2", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent1_1")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent2_1")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent0_2")
                                {
                                    child.Opacity = ((new String[] { "2", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent1_2")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent2_2")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent3_0")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "3" }.Contains(s_CurrentValue_X)) || (new String[] { "2", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent3_1")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "3" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "3", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent3_2")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "3" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "4" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent3_3")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "3" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "3" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent2_3")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "2", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "3" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent1_3")
                                {
                                    child.Opacity = ((new String[] { "0", "1", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "3" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                                else if (child.ClassId == "bv_Talent0_3")
                                {
                                    child.Opacity = ((new String[] { "2", "3", "4" }.Contains(s_CurrentValue_X)) || (new String[] { "1", "2", "3" }.Contains(s_CurrentValue_Y))) ? 0.3 : 1;
                                }
                            }
                        }
                    }

                    // Stays empty when no cell is fully opaque, and the empty string is then saved
                    // as the rating.
                    String s_Value = "";

                    if (g_Talent != null)
                    {
                        // The first BoxView in child order whose opacity is exactly 1 wins, even
                        // one whose ClassId the loop above does not handle. When several cells
                        // stay opaque, for example X "0" and Y "0" keeping all of column 0, the
                        // earliest child sets the value.
                        foreach (BoxView bv in g_Talent.Children.Where((View w) => w is BoxView))
                        {
                            if (bv.Opacity == 1)
                            {
                                // The cell's label is the Label with the box's ClassId in the same
                                // parent grid; First throws if there is none.
                                Label gc = (Label)((Grid)bv.Parent).Children.Where((View f) => (f is Label) && (f.ClassId != null) && (f.ClassId == bv.ClassId)).First();

                                s_Value = gc.Text;

                                gc.FontAttributes = FontAttributes.Bold;

                                break;
                            }
                        }

                        // The rating is saved against the first TalentRating question in
                        // l_AppraisalQuestions, which need not be aqp; First throws if the list
                        // has none.
                        AppraisalQuestions aq_RatingQuestion = l_AppraisalQuestions.First((AppraisalQuestions f) => f.QuestionType == "TalentRating");

                        // The manager and employee branches are independent, so when both flags
                        // are set the same value is written to both answers.
                        if (b_ManagerEdit)
                        {
                            AppraisalAnswers aa = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));

                            if (aa == null)
                            {
                                aa = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.ManagerAnswerMuid));
                            }
                            // A new manager answer is created only when the rating question's
                            // Target contains "Manager", but an existing one is updated whatever
                            // the target; new records start with AppraisalAnswerId 0 and empty
                            // Comments.
                            if ((aa == null) && aq_RatingQuestion.Target.Contains("Manager"))
                            {
                                aa = new AppraisalAnswers
                                {
                                    AppraisalAnswerId = 0,
                                    AppraisalAssignId = aav_Assign.AppraisalAssignId,
                                    AppraisalQuestionId = aq_RatingQuestion.AppraisalQuestionId,
                                    MultiUserId = aav_Assign.ManagerAnswerMuid,
                                    Comments = "",
                                    AnswerOveridden = 0
                                };
                            }

                            if (aa != null)
                            {
                                aa.AnswerValue = s_Value;

                                AddToUpdateAppraisalAnswersList(aa);
                            }
                        }

                        // The employee answer is written only when the rating question's Target
                        // contains "Employee"; inside this branch a missing answer is always
                        // created, so aa is never null when its value is set.
                        if (b_EmployeeEdit && aq_RatingQuestion.Target.Contains("Employee"))
                        {
                            AppraisalAnswers aa = l_UpdatedAppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));
                            if (aa == null)
                            {
                                aa = l_AppraisalAnswers.Find((AppraisalAnswers f) => (f.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId) && (f.MultiUserId == aav_Assign.EmployeeMultiUserId));
                            }
                            if (aa == null)
                            {
                                aa = new AppraisalAnswers
                                {
                                    AppraisalAnswerId = 0,
                                    AppraisalAssignId = aav_Assign.AppraisalAssignId,
                                    AppraisalQuestionId = aq_RatingQuestion.AppraisalQuestionId,
                                    MultiUserId = aav_Assign.EmployeeMultiUserId,
                                    Comments = "",
                                    AnswerOveridden = 0
                                };
                            }
                            aa.AnswerValue = s_Value;

                            AddToUpdateAppraisalAnswersList(aa);
                        }
                    }
                }
            }
        }
    }
}
