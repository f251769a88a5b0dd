/*
 * Drives a 3x3 grid of rating boxes on an appraisal page from stored answers, then saves the
 * chosen cell back as an answer. Each cell is a BoxView whose ClassId has the form bv_i_j; the
 * selected cell is left at opacity 1 and every other cell is dimmed to 0.2. Answers are always
 * looked up first in the pending list l_UpdatedAppraisalAnswers and only then in the loaded
 * l_AppraisalAnswers, so unsaved edits win over stored values. AddToUpdateAppraisalAnswersList
 * merges a changed answer into the pending list, enables saving and updates the assignment status.
 * Both methods share the page's question and answer lists, the edit flags, aav_Assign and
 * s_ManagerOverallStarsRating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;
using AppraisalSections = Bravatec.Core.Models.Sql.Tables.AppraisalSections;

namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : MenuContainerPage
    {
        /// <summary>Update the Spirit Talent Rating sections from the current answers</summary>
        private void UpdateSpiritTalentRating(AppraisalSections as_Section)
        {
            // Holds the inner rating grid once it is found; it stays null when no grid matches a
            // rating question.
            Grid g_SpiritTalentRating = null;
            // One path is taken only for one specific multi-user id and reads two slider answers;
            // every other user takes the else path, which reads flip-switch answers tied to the
            // clickable rating question.
            if (DataManager.MultiUser.MultiId == 39927)
            {
                // Find the required view by layout class ids
                foreach (AppraisalQuestions o_AppraisalQuestion in l_AppraisalQuestions)
                {
                    // The break below leaves only the inner loop, so the outer loop keeps going
                    // and the grid of the last matching rating question is the one kept.
                    if (o_AppraisalQuestion.QuestionType == "SpiritTalentRating" || o_AppraisalQuestion.QuestionType == "ClickableSpiritTalentRating")
                    {
                        foreach (Grid o in sl.Children.Where(c => c is Grid && c.ClassId.Contains("grid_0")))
                        {
                            // Substring(9) keeps everything from the tenth character on, so
                            // "grid_0_1_42" yields "42", which is compared with the question id as
                            // a string.
                            if ((o.ClassId != null) && (o.ClassId.Length > 8) && (o_AppraisalQuestion.AppraisalQuestionId.ToString() == o.ClassId.Substring(9)))
                            {
                                // The rating grid is the first Grid child of the outer grid; First
                                // throws if there is none.
                                g_SpiritTalentRating = (Grid)o.Children.First(c => c is Grid);
                                break;
                            }
                        }
                    }
                }
                // Colour the mark boxes of the rating grid
                foreach (BoxView o in g_SpiritTalentRating.Children.Where(c => c is BoxView && c.ClassId.Contains("bv")))
                {

#region Overall Star Rations 1-5 Section - Fill in the mark boxes to highlight the correct value(s)

                    // All nine cells get the same amber colour, so the selection is shown only by
                    // the opacity set further down; BoxViews with any other ClassId keep their
                    // colour.
                    if (o.ClassId == "bv_0_0")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_0_1")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_0_2")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_1_0")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_1_1")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_1_2")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_2_0")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_2_1")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
                    else if (o.ClassId == "bv_2_2")
                    {
                        o.BackgroundColor = Color.FromRgb(251, 186, 0);
                    }
#endregion

                }
                // Fetch values for mark boxes - Overall Rating sections
                if (as_Section.Title.EndsWith("Overall Rating", StringComparison.Ordinal))
                {
                    // Both ratings start empty and stay empty when no matching answer is found.
                    string s_Rating_Section_1 = "";
                    string s_Rating_Section_2 = "";
                    foreach (AppraisalQuestions aqps in l_AppraisalQuestions)
                    {
                        AppraisalAnswers aas_Answers = null;
                        // This search and its fallback only consider answers that belong to the
                        // current multi-user.
                        aas_Answers = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aqps.AppraisalQuestionId && c.MultiUserId == DataManager.MultiUser.MultiId);
                        if (aas_Answers == null)
                        {
                            aas_Answers = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aqps.AppraisalQuestionId && c.MultiUserId == DataManager.MultiUser.MultiId);
                        }
                        // Fetch Star Rating answers for Overall Star Ratings 1-5
                        if (aqps.QuestionType == "SliderRatingWithNotes" && aqps.QuestionOrder == 5)
                        {
                            // The slider question at order 5 feeds the first rating, which picks
                            // the first index of the cell, and the one at order 8 feeds the second
                            // rating, which picks the second index.
                            if (aas_Answers != null && aas_Answers.AnswerValue != null) s_Rating_Section_1 = aas_Answers.AnswerValue;
                        }
                        else if (aqps.QuestionType == "SliderRatingWithNotes" && aqps.QuestionOrder == 8)
                        {
                            if (aas_Answers != null && aas_Answers.AnswerValue != null) s_Rating_Section_2 = aas_Answers.AnswerValue;
                        }
                        // In manager edit an empty rating defaults to "1". The check runs on every
                        // pass, and the assignment above is unconditional, so a later slider
                        // answer can still replace the default.
                        if (b_ManagerEdit && s_Rating_Section_1.Length == 0)
                        {
                            s_Rating_Section_1 = "1";
                        }
                        // The else-if below is bound to this if, so the grid search runs for a
                        // SpiritTalentRating question only when this default is not being applied
                        // on that pass.
                        if (b_ManagerEdit && s_Rating_Section_2.Length == 0)
                        {
                            s_Rating_Section_2 = "1";
                        }
                        else if (aqps.QuestionType == "SpiritTalentRating")
                        {
                            // Uses the same grid matching as the search at the top of this branch.
                            foreach (Grid o in sl.Children.Where(c => c is Grid && c.ClassId.Contains("grid_0")))
                            {
                                if ((o.ClassId != null) && (o.ClassId.Length > 8) && (aqps.AppraisalQuestionId.ToString() == o.ClassId.Substring(9)))
                                {
                                    g_SpiritTalentRating = (Grid)o.Children.First(c => c is Grid);
                                    break;
                                }
                            }
                        }
                    }
                    // Fill in the visual rating history values - Star Ratings Sections - 1-5,10-15,20-25
                    foreach (BoxView o in g_SpiritTalentRating.Children.Where(c => c is BoxView && c.ClassId.Contains("bv")))
                    {

#region Overall Star Ratings Section 1-5 - Fill in the mark boxes to highlight the correct value(s)

                        // A cell stays at opacity 1 only when neither rating rules it out, and a
                        // value of "n" selects index n-1. For example, ratings "2" and "3" leave
                        // only bv_1_2 lit. When both ratings are empty or fall outside 1 to 3, no
                        // condition matches and all nine cells stay lit.
                        if (o.ClassId == "bv_0_0")
                        {
                            o.Opacity = s_Rating_Section_1 == "2" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "2" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_1_0")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "2" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_2_0")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "2" || s_Rating_Section_2 == "2" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_0_1")
                        {
                            o.Opacity = s_Rating_Section_1 == "2" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_1_1")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_2_1")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "2" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "3" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_0_2")
                        {
                            o.Opacity = s_Rating_Section_1 == "2" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "2" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_1_2")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "3" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "2" ? 0.2 : 1;
                        }
                        else if (o.ClassId == "bv_2_2")
                        {
                            o.Opacity = s_Rating_Section_1 == "1" || s_Rating_Section_1 == "2" || s_Rating_Section_2 == "1" || s_Rating_Section_2 == "2" ? 0.2 : 1;
                        }
#endregion

                    }
                }
            }
            else
            {

#region Fetch Rating and Subtitle text for the clickable ratings sections

                // Fecth values for rating and subtitle text
                AppraisalQuestions aqp_R = l_AppraisalQuestions.Find(c => c.QuestionType == "ClickableSpiritTalentRating");
                // With no clickable rating question the grid stays null, so the answer update
                // below is skipped as well.
                if (aqp_R != null)
                {
                    string   s_One   = "";
                    string   s_Two   = "";
                    // The parameters hold flip-switch question ids separated by ';'. For example
                    // "12;15" gives ["12","15"], and empty pieces are dropped.
                    string[] s_R     = aqp_R.QuestionParameters.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // Flip-switch questions are matched by comparing their id, as a string, with
                    // the listed ids.
                    foreach (var aqp_F in l_AppraisalQuestions.Where(c => c.QuestionType == "FlipSwitch" && (s_R.Contains(c.AppraisalQuestionId.ToString()))))
                    {
                        AppraisalAnswers aas_UnsavedAnswers = null;
                        // An "Employee" target reads the current user's answers, and a "Manager"
                        // target reads answers stored under the manager answer muid. When both
                        // words appear, Employee is checked first.
                        if (aqp_R.Target.Contains("Employee"))
                        {
                            aas_UnsavedAnswers = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aqp_F.AppraisalQuestionId && c.MultiUserId == DataManager.MultiUser.MultiId);
                            if (aas_UnsavedAnswers == null)
                            {
                                aas_UnsavedAnswers = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aqp_F.AppraisalQuestionId && c.MultiUserId == DataManager.MultiUser.MultiId);
                            }
                        }
                        else if (aqp_R.Target.Contains("Manager"))
                        {
                            aas_UnsavedAnswers = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aqp_F.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
                            if (aas_UnsavedAnswers == null)
                            {
                                aas_UnsavedAnswers = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aqp_F.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
                            }
                        }
                        if (aas_UnsavedAnswers != null)
                        {
                            // The first answer found goes to s_One and any later ones to s_Two, so
                            // with more than two the last one wins. s_One counts as unset only
                            // while it equals "", so an empty first answer lets the next answer
                            // also be taken as s_One.
                            if (s_One == "")
                            {
                                s_One = aas_UnsavedAnswers.AnswerValue;
                            }
                            else
                            {
                                s_Two = aas_UnsavedAnswers.AnswerValue;
                            }
                        }
                    }
#endregion
                    // For each clickable or plain rating question, this loop finds its grid, falls
                    // back for s_One when needed, and then sets the cell opacities.
                    foreach (AppraisalQuestions aqp_FY in l_AppraisalQuestions)
                    {
                        if (aqp_FY.QuestionType == "SpiritTalentRating" || aqp_FY.QuestionType == "ClickableSpiritTalentRating")
                        {
                            foreach (Grid o in sl.Children.Where(c => c is Grid && c.ClassId.Contains("grid_0")))
                            {
                                // This is the same ClassId-suffix match as the other searches,
                                // comparing the text from the tenth character on with the question
                                // id.
                                if ((o.ClassId != null) && (aqp_FY.AppraisalQuestionId.ToString() == o.ClassId.Substring(9)))
                                {
                                    g_SpiritTalentRating = (Grid)o.Children.First(c => c is Grid);
                                    break;
                                }
                            }
                            // The fallback runs only when the flip-switch answers left s_One
                            // blank.
                            if (String.IsNullOrWhiteSpace(s_One))
                            {
                                // Fall back to the overall rating question named in the question parameters
                                int i_OverallRatingQuestionId = 0;
                                // TryParse leaves the id at 0 when the parameters are not a single
                                // integer, for example "12;15", so the fallback lookup is skipped.
                                Int32.TryParse(aqp_FY.QuestionParameters, out i_OverallRatingQuestionId);
                                // The fallback needs exactly one question with that id; zero or
                                // duplicate matches skip it.
                                if (i_OverallRatingQuestionId > 0 && l_AppraisalQuestions.Count(c => c.AppraisalQuestionId == i_OverallRatingQuestionId) == 1)
                                {
                                    // Unlike the other lookups, this one does not filter by user,
                                    // so the first answer to that question from anyone is used.
                                    AppraisalAnswers aas_Answers_Two = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == i_OverallRatingQuestionId);
                                    if (aas_Answers_Two == null)
                                    {
                                        aas_Answers_Two = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == i_OverallRatingQuestionId);
                                    }
                                    if (aas_Answers_Two != null)
                                    {
                                        s_One = aas_Answers_Two.AnswerValue;
                                    }
                                    else
                                    {
                                        // "0" matches none of the dimming conditions below, so on
                                        // its own it dims no cell.
                                        s_One = "0";
                                    }
                                }
                                // The manager overall rating is copied whenever s_One was blank,
                                // even if the fallback could not fill it.
                                s_ManagerOverallStarsRating = s_One;
                            }
                        }
                        // This block runs on every pass of the loop once a grid is known,
                        // including passes for unrelated questions, and it repeats the same result
                        // each time.
                        if (g_SpiritTalentRating != null)
                        {
                            foreach (BoxView o in g_SpiritTalentRating.Children.Where(c => c is BoxView && c.ClassId.Contains("bv")))
                            {

#region If-Clause

                                // s_One picks the first index: 1 or 2 gives 0, 3 gives 1, and 4 or
                                // 5 gives 2. s_Two picks the second index: 4 or 5 gives 0, 3 gives
                                // 1, and 1 or 2 gives 2. For example, s_One "4" and s_Two "2"
                                // leave only bv_2_2 lit. An empty value dims nothing on its own
                                // axis.
                                if (o.ClassId == "bv_0_0")
                                {
                                    o.Opacity = s_One == "3" || s_One == "4" || s_One == "5" || s_Two == "1" || s_Two == "2" || s_Two == "3" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_1_0")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "4" || s_One == "5" || s_Two == "1" || s_Two == "2" || s_Two == "3" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_2_0")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "3" || s_Two == "1" || s_Two == "2" || s_Two == "3" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_0_1")
                                {
                                    o.Opacity = s_One == "3" || s_One == "4" || s_One == "5" || s_Two == "1" || s_Two == "2" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_1_1")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "4" || s_One == "5" || s_Two == "1" || s_Two == "2" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_2_1")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "3" || s_Two == "1" || s_Two == "2" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_0_2")
                                {
                                    o.Opacity = s_One == "3" || s_One == "4" || s_One == "5" || s_Two == "3" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_1_2")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "4" || s_One == "5" || s_Two == "3" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }
                                else if (o.ClassId == "bv_2_2")
                                {
                                    o.Opacity = s_One == "1" || s_One == "2" || s_One == "3" || s_Two == "3" || s_Two == "4" || s_Two == "5" ? 0.2 : 1;
                                }

#endregion

                            }
                            // This fills the manager rating only if it is still blank, so a value
                            // set earlier is kept.
                            if (string.IsNullOrWhiteSpace(s_ManagerOverallStarsRating))
                            {
                                s_ManagerOverallStarsRating = s_One;
                            }
                        }
                    }
                }
                // Update answers here
                string s_Value = "";
                // The answer is written only when a grid was found, which means a rating question
                // exists and the First call below has a match.
                if (g_SpiritTalentRating != null)
                {
                    // Get the selected star rating
                    foreach (var Visual in g_SpiritTalentRating.Children.Where(c => c is BoxView))
                    {
                        // The first fully opaque BoxView in child order is taken as the selection.
                        // When several cells are lit, for example with empty ratings, the earliest
                        // one wins. If none is lit, s_Value stays "".
                        if (Visual.Opacity == 1)
                        {
                            // The BoxView's parent is the rating grid itself, so the label read
                            // here is the first Label among that grid's children.
                            Label o_LabelValue = (Label)((Grid)Visual.Parent).Children.First(c => c is Label);
                            // The stored value joins the overall rating and the label text with a
                            // dash. For example, "4" and label text "A" give "4-A".
                            s_Value = s_ManagerOverallStarsRating + "-" + o_LabelValue.Text;
                            break;
                        }
                    }
                    // Only the first rating question in list order receives the answer.
                    AppraisalQuestions aq_RatingQuestion = l_AppraisalQuestions.First(c => c.QuestionType == "SpiritTalentRating" || c.QuestionType == "ClickableSpiritTalentRating");
                    // Update the question answer if the program is in manager or employee edit mode
                    if (b_ManagerEdit)
                    {
                        // The manager's answer is keyed by the manager answer muid, not the
                        // current user, and a pending answer again takes precedence.
                        AppraisalAnswers aas_UnsavedAnswers = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
                        if (aas_UnsavedAnswers == null)
                        {
                            aas_UnsavedAnswers = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
                        }
                        // A new answer is created only for a Manager-targeted question.
                        // AppraisalAnswerId 0 marks a row that has not been stored yet.
                        if (aas_UnsavedAnswers == null && aq_RatingQuestion.Target.Contains("Manager"))
                        {
                            aas_UnsavedAnswers = new AppraisalAnswers { AppraisalAnswerId = 0, AppraisalAssignId = aav_Assign.AppraisalAssignId, AppraisalQuestionId = aq_RatingQuestion.AppraisalQuestionId, MultiUserId = aav_Assign.ManagerAnswerMuid, Comments = "", AnswerOveridden = 0 };
                        }
                        if (aas_UnsavedAnswers != null)
                        {
                            aas_UnsavedAnswers.AnswerValue = s_Value;
                            AddToUpdateAppraisalAnswersList(aas_UnsavedAnswers);
                        }
                    }
                    // This is independent of the manager branch, so when both edit flags are set,
                    // both answers are written with the same value.
                    if (b_EmployeeEdit && aq_RatingQuestion.Target.Contains("Employee"))
                    {
                        AppraisalAnswers aas_UnsavedAnswers = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
                        if (aas_UnsavedAnswers == null)
                        {
                            aas_UnsavedAnswers = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq_RatingQuestion.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
                        }
                        // Unlike the manager branch, an employee answer is always created when
                        // none exists, because the Target check has already been done above.
                        if (aas_UnsavedAnswers == null)
                        {
                            aas_UnsavedAnswers = new AppraisalAnswers { AppraisalAnswerId = 0, AppraisalAssignId = aav_Assign.AppraisalAssignId, AppraisalQuestionId = aq_RatingQuestion.AppraisalQuestionId, MultiUserId = aav_Assign.EmployeeMultiUserId, Comments = "", AnswerOveridden = 0 };
                        }
                        aas_UnsavedAnswers.AnswerValue = s_Value;
                        // When the answer came from the pending list, the merge below finds that
                        // same entry again and updates it in place.
                        AddToUpdateAppraisalAnswersList(aas_UnsavedAnswers);
                    }
                }
            }
        }

        /// <summary>
        /// Add the given appraisal answer to the list of updated appraisal answers to save next time the page is saved.
        /// </summary>
        internal void AddToUpdateAppraisalAnswersList(AppraisalAnswers aa_Update)
        {
            // The pending list is created lazily, so a null list is replaced by a new list holding
            // just this answer.
            if (l_UpdatedAppraisalAnswers != null)
            {
                // There is at most one pending entry per question and multi-user pair. A repeat
                // call updates the existing entry instead of adding a duplicate.
                if (l_UpdatedAppraisalAnswers.Count(c => c.AppraisalQuestionId == aa_Update.AppraisalQuestionId && c.MultiUserId == aa_Update.MultiUserId) == 0)
                {
                    l_UpdatedAppraisalAnswers.Add(aa_Update);
                }
                else
                {
                    // Only AnswerValue and Comments are copied; the other fields of the existing
                    // entry are kept.
                    AppraisalAnswers aa = l_UpdatedAppraisalAnswers.First(f => f.AppraisalQuestionId == aa_Update.AppraisalQuestionId && f.MultiUserId == aa_Update.MultiUserId);
                    aa.AnswerValue = aa_Update.AnswerValue;
                    aa.Comments = aa_Update.Comments;
                }
            }
            else
            {
                l_UpdatedAppraisalAnswers = new List<AppraisalAnswers>();
                l_UpdatedAppraisalAnswers.Add(aa_Update);
            }
            // Either branch above leaves at least one entry, so this block runs after every call.
            if (l_UpdatedAppraisalAnswers.Count > 0)
            {
                // Saving is enabled for any change unless the assignment is already Complete.
                if (!btn_Save.IsEnabled && aav_Assign.AppraisalStatus != "Complete")
                {
                    btn_Save.IsEnabled = true;
                }
                if (b_EmployeeEdit)
                {
                    // An employee edit marks the assignment as edited by the employee, except
                    // while it is awaiting the employee's sign-off.
                    if (!new[] { "Awaiting Employee Sign Off" }.Contains(aav_Assign.AppraisalStatus))
                    {
                        aav_Assign.AppraisalStatus = "Edited by Employee";
                    }
                }
                else if (b_ManagerEdit && b_UserManager)
                {
                    // A manager edit changes the status only when the user is also a manager, and
                    // it overwrites any status, including Complete.
                    aav_Assign.AppraisalStatus = "Edited by Manager";
                }
                // Refreshes the submit button text after the status may have changed.
                this.SubmitButtonText();
            }
        }
    }
}
