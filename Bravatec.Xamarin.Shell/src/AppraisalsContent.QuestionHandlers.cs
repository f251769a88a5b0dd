/*
 * Handles edits on an appraisal page's question controls: comment editors for the manager and line
 * manager, and slider and number-button ratings for the employee and manager. Each handler binds
 * an AppraisalAnswers record for its question and user to the shared answers object, so later
 * events reuse that record instead of searching again. Rating handlers look first in the page's
 * pending list l_UpdatedAppraisalAnswers, then in the loaded list l_AppraisalAnswers, and create a
 * new record with AppraisalAnswerId 0 only when both miss. The edited record goes to
 * AddToUpdateAppraisalAnswersList, and rating handlers then refresh dependent sum, average and
 * nine-box questions. Each handler's public fields must be set before its method is attached as an
 * event handler, because the methods dereference them without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        private sealed partial class ManagerCommentHandler
        {
            /// <summary>
            /// Runs on every text change, so Comments is rebuilt each time from a fixed prefix plus
            /// the editor's whole current text rather than appended to; appending would repeat the
            /// text once per keystroke. Each entry is the current date in dd/MM/yyyy, then " - ",
            /// the text and a closing "~", so text "Good" gives date + " - Good~". In a .NET custom
            /// format "/" is the culture's date separator, so it is not always a slash.
            /// </summary>
            internal void OnCommentChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
            {
                // A null aa_Manager means no record is bound yet; once one is set, every later
                // change takes the else branch below.
                if (comments.answers.aa_Manager == null)
                {
                    // Count == 1 is required, so when two or more queued answers match, a new
                    // answer is created instead of reusing one of them. An answer saved since the
                    // page was drawn (a rating, say) is reused too, so the comment keeps its value.
                    if (comments.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Count((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == comments.answers.questionRef.aq.AppraisalQuestionId && c.MultiUserId == comments.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid) == 1
                        || comments.answers.questionRef.pageRef.page.l_AppraisalAnswers.Exists((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == comments.answers.questionRef.aq.AppraisalQuestionId && c.MultiUserId == comments.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid))
                    {
                        comments.answers.aa_Manager = comments.answers.questionRef.pageRef.page.FindAnswer(comments.answers.questionRef.aq, comments.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid);
                        // An answer already queued or saved for this question and manager is
                        // reused, and its Comments are overwritten with only the current dated
                        // entry. The existing-comments prefix is not added on this path.
                        comments.answers.aa_Manager.Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                    }
                    else
                    {
                        // Reached when l_UpdatedAppraisalAnswers holds zero or two or more matches
                        // and l_AppraisalAnswers holds none. The new record starts with only the
                        // current dated entry and an empty AnswerValue.
                        comments.answers.aa_Manager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = comments.answers.questionRef.pageRef.page.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = comments.answers.questionRef.aq.AppraisalQuestionId,
                            MultiUserId = comments.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid,
                            Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~",
                            AnswerValue = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                else
                {
                    // s_ExistingManComments goes before the new entry, so earlier entries, each
                    // ending in "~", are kept: with prefix P and text "Ok" the result is P + date
                    // + " - Ok~".
                    comments.answers.aa_Manager.Comments = this.comments.s_ExistingManComments + System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                }
                // Called on every change, with the same record object once aa_Manager is bound.
                comments.answers.questionRef.pageRef.page.AddToUpdateAppraisalAnswersList(comments.answers.aa_Manager);
            }
        }

        /// <summary>
        /// Counterpart of the manager comment handler for the line manager's answer, except that it
        /// never searches the page's lists: the first change always creates a new record.
        /// </summary>
        private sealed class LineManagerCommentHandler
        {
            /// <summary>
            /// Editor whose whole current text becomes the dated entry.
            /// </summary>
            public Bravatec.Xamarin.Forms.EditorAutoHeight ed;
            /// <summary>
            /// Supplies the existing-comments prefix and, through answers, the question, the page
            /// and the bound line-manager answer.
            /// </summary>
            public CommentPrefixes comments;

            public LineManagerCommentHandler()
            {
            }

            /// <summary>
            /// The first change builds the record with only the dated entry; each later change
            /// rebuilds Comments from s_ExistingComments plus the dated entry.
            /// </summary>
            internal void OnCommentChanged(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
            {
                if (comments.answers.aa_LineManager == null)
                {
                    // LineManagerMultiUserId is nullable and .Value throws
                    // InvalidOperationException when it has no value, so this path needs a line
                    // manager on the assignment.
                    comments.answers.aa_LineManager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                    {
                        AppraisalAnswerId = 0,
                        AppraisalAssignId = comments.answers.questionRef.pageRef.page.aav_Assign.AppraisalAssignId,
                        AppraisalQuestionId = comments.answers.questionRef.aq.AppraisalQuestionId,
                        MultiUserId = comments.answers.questionRef.pageRef.page.aav_Assign.LineManagerMultiUserId.Value,
                        Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~",
                        AnswerValue = "",
                        AnswerOveridden = 0
                    };
                }
                else
                {
                    // Recomputed from the stored prefix each time, so further keystrokes replace
                    // the entry instead of stacking copies.
                    comments.answers.aa_LineManager.Comments = this.comments.s_ExistingComments + System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                }
                comments.answers.questionRef.pageRef.page.AddToUpdateAppraisalAnswersList(comments.answers.aa_LineManager);
            }
        }

        /// <summary>
        /// Handles the employee's rating slider: shows the rounded value against the question's
        /// maximum, stores it on the employee's answer and refreshes aggregate questions that take
        /// this question as input.
        /// </summary>
        private sealed class EmployeeSliderHandler
        {
            /// <summary>
            /// Label beside the slider that shows "value / maximum".
            /// </summary>
            public global::Xamarin.Forms.Label lbl_EmpSliderValue;
            /// <summary>
            /// Gives access, through answers, to the question, the page and the bound employee and
            /// manager answers.
            /// </summary>
            public RatingAnswers ratings;

            public EmployeeSliderHandler()
            {
            }

            internal void OnSliderChanged(object sender, global::Xamarin.Forms.ValueChangedEventArgs e)
            {
                // Math.Round with no mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4;
                // the same rounded value is both shown and stored.
                double roundedValue = Math.Round(e.NewValue);
                // The maximum is the part of QuestionParameters after the first "-": for "1-10"
                // and a slider at 6.4 the label reads "6 / 10". With no "-", IndexOf returns -1,
                // the start becomes 0 and the whole parameter string is shown.
                this.lbl_EmpSliderValue.Text = roundedValue + " / " + this.ratings.answers.questionRef.aq.QuestionParameters.Substring(this.ratings.answers.questionRef.aq.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1);
                // Searched only while no record is bound; pending changes are checked before
                // loaded answers, so a value already changed on this page is reused first.
                if (this.ratings.answers.aa_Employee == null)
                {
                    this.ratings.answers.aa_Employee = this.ratings.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.ratings.answers.questionRef.aq.AppraisalQuestionId && f.MultiUserId == this.ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                    if (this.ratings.answers.aa_Employee == null)
                    {
                        this.ratings.answers.aa_Employee = this.ratings.answers.questionRef.pageRef.page.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.ratings.answers.questionRef.aq.AppraisalQuestionId && f.MultiUserId == this.ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                    }
                    if (this.ratings.answers.aa_Employee == null)
                    {
                        // Created when neither list holds an answer for this question and
                        // employee; AnswerValue is set just below.
                        this.ratings.answers.aa_Employee = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = this.ratings.answers.questionRef.pageRef.page.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = this.ratings.answers.questionRef.aq.AppraisalQuestionId,
                            MultiUserId = this.ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId,
                            Comments = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                // A rounded double prints without decimals, e.g. "6".
                this.ratings.answers.aa_Employee.AnswerValue = roundedValue.ToString();
                this.ratings.answers.questionRef.pageRef.page.AddToUpdateAppraisalAnswersList(this.ratings.answers.aa_Employee);
                // Selects aggregate questions whose type is one of five sum or average kinds,
                // whose QuestionParameters contain this question's id and whose Target contains
                // "Employee". The id test is a plain substring match, so id 5 also matches
                // parameters listing 15 or 50. ToList takes the matches as a list before the loop
                // starts.
                foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in this.ratings.answers.questionRef.pageRef.page.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                {
                    "SliderRatingAverage",
                    "GenericAverage",
                    "GenericAverageNoComments",
                    "GenericSum",
                    "GenericSumNoComments"
                }.Contains(f.QuestionType) && f.QuestionParameters.Contains(this.ratings.answers.questionRef.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Employee")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                {
                    // Runs after the new AnswerValue has been stored on the record and queued.
                    this.ratings.answers.questionRef.pageRef.page.UpdateGenericSumAndAverage(appraisalQuestions);
                }
                // The nine-box check receives this question's id and runs after all aggregates are
                // refreshed.
                this.ratings.answers.questionRef.pageRef.page.CheckNineBoxGrid(this.ratings.answers.questionRef.aq.AppraisalQuestionId);
            }
        }

        /// <summary>
        /// Counterpart of the employee slider for the manager's answer, keyed by ManagerAnswerMuid
        /// and refreshing aggregates whose Target contains "Manager".
        /// </summary>
        private sealed class ManagerSliderHandler
        {
            public global::Xamarin.Forms.Label lbl_ManSliderValue;
            public RatingAnswers ratings;

            public ManagerSliderHandler()
            {
            }

            internal void OnSliderChanged(object sender, global::Xamarin.Forms.ValueChangedEventArgs e)
            {
                double roundedValue = Math.Round(e.NewValue);
                this.lbl_ManSliderValue.Text = roundedValue + " / " + this.ratings.answers.questionRef.aq.QuestionParameters.Substring(this.ratings.answers.questionRef.aq.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1);
                // Here the aggregates are refreshed before aa_Manager receives the new
                // AnswerValue, the reverse of the employee slider's order.
                foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in this.ratings.answers.questionRef.pageRef.page.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                {
                    "SliderRatingAverage",
                    "GenericAverage",
                    "GenericAverageNoComments",
                    "GenericSum",
                    "GenericSumNoComments"
                }.Contains(f.QuestionType) && f.QuestionParameters.Contains(this.ratings.answers.questionRef.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Manager")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                {
                    this.ratings.answers.questionRef.pageRef.page.UpdateGenericSumAndAverage(appraisalQuestions);
                }
                // Same lookup order as the employee slider: bound record, then pending list, then
                // loaded list, then a new record.
                if (this.ratings.answers.aa_Manager == null)
                {
                    this.ratings.answers.aa_Manager = this.ratings.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.ratings.answers.questionRef.aq.AppraisalQuestionId && f.MultiUserId == this.ratings.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid);
                    if (this.ratings.answers.aa_Manager == null)
                    {
                        this.ratings.answers.aa_Manager = this.ratings.answers.questionRef.pageRef.page.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.ratings.answers.questionRef.aq.AppraisalQuestionId && f.MultiUserId == this.ratings.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid);
                    }
                    if (this.ratings.answers.aa_Manager == null)
                    {
                        this.ratings.answers.aa_Manager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = this.ratings.answers.questionRef.pageRef.page.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = this.ratings.answers.questionRef.aq.AppraisalQuestionId,
                            MultiUserId = this.ratings.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid,
                            Comments = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                // Stored as text with no decimals, matching the label.
                this.ratings.answers.aa_Manager.AnswerValue = roundedValue.ToString();
                this.ratings.answers.questionRef.pageRef.page.AddToUpdateAppraisalAnswersList(this.ratings.answers.aa_Manager);
                this.ratings.answers.questionRef.pageRef.page.CheckNineBoxGrid(this.ratings.answers.questionRef.aq.AppraisalQuestionId);
            }
        }

        private sealed partial class EmployeeNumberHandler
        {
            /// <summary>
            /// The pressed button; its ClassId carries the rating after the first "_".
            /// </summary>
            public global::Xamarin.Forms.Button btn_EmpNum;
            /// <summary>
            /// Hex colour string for the chosen button, passed to Color.FromHex.
            /// </summary>
            public string NumberBg;
            /// <summary>
            /// Text written into the first Label of the enclosing layout when this number is
            /// picked.
            /// </summary>
            public string NumberDescription;
            public global::Xamarin.Forms.Button btn_ManNum;
            /// <summary>
            /// Gives access, through answers, to the question, the page and the bound employee
            /// answer.
            /// </summary>
            public RatingAnswers ratings;

            public EmployeeNumberHandler()
            {
            }

            /// <summary>
            /// Acts only when the page allows employee edits; otherwise a click changes nothing. It
            /// highlights the choice, shows its description, stores the value, then refreshes
            /// number averages, generic aggregates, talent parameters and the nine-box grid in that
            /// order.
            /// </summary>
            internal void OnNumberClicked(object sender, EventArgs e)
            {
                if (ratings.answers.questionRef.pageRef.page.b_EmployeeEdit)
                {
                    // The parent must be a StackLayout whose children are all Buttons: the as cast
                    // yields null otherwise, and the typed foreach casts each child, throwing
                    // InvalidCastException on any other view.
                    global::Xamarin.Forms.StackLayout parent = btn_EmpNum.Parent as global::Xamarin.Forms.StackLayout;
                    foreach (global::Xamarin.Forms.Button button in parent.Children)
                    {
                        // Buttons are matched by ClassId, not by reference, so any sibling sharing
                        // the clicked ClassId is highlighted too; all others are set to grey.
                        if (button.ClassId == btn_EmpNum.ClassId)
                        {
                            button.BackgroundColor = global::Xamarin.Forms.Color.FromHex(NumberBg);
                        }
                        else
                        {
                            button.BackgroundColor = global::Xamarin.Forms.Color.FromHex("#C0C0C0");
                        }
                    }
                    // The description label sits one level higher, in the grandparent StackLayout.
                    // GetType().ToString() gives the full type name, so any view type ending in
                    // "Label" qualifies, and First throws InvalidOperationException when none
                    // does.
                    global::Xamarin.Forms.StackLayout stackLayout = (parent.Parent as global::Xamarin.Forms.StackLayout);

                    (stackLayout.Children.First((global::Xamarin.Forms.View f) => f.GetType().ToString().EndsWith("Label", StringComparison.Ordinal)) as global::Xamarin.Forms.Label).Text = NumberDescription;
                    // Same lookup order as the sliders: bound record, pending list, loaded list,
                    // then a new record.
                    if (ratings.answers.aa_Employee == null)
                    {
                        ratings.answers.aa_Employee = ratings.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == ratings.answers.questionRef.aq.AppraisalQuestionId && c.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                        if (ratings.answers.aa_Employee == null)
                        {
                            ratings.answers.aa_Employee = ratings.answers.questionRef.pageRef.page.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == ratings.answers.questionRef.aq.AppraisalQuestionId && c.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                        }
                        if (ratings.answers.aa_Employee == null)
                        {
                            ratings.answers.aa_Employee = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                            {
                                AppraisalAnswerId = 0,
                                AppraisalAssignId = ratings.answers.questionRef.pageRef.page.aav_Assign.AppraisalAssignId,
                                AppraisalQuestionId = ratings.answers.questionRef.aq.AppraisalQuestionId,
                                MultiUserId = ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId,
                                Comments = "",
                                AnswerOveridden = 0
                            };
                        }
                    }
                    // For ClassId "Emp_4" the "_" is at index 3, the start is 4 and AnswerValue
                    // becomes "4"; with no "_" the start is 0 and the whole ClassId is stored.
                    int valueIndex = btn_EmpNum.ClassId.IndexOf("_", StringComparison.Ordinal) + 1;
                    string answerValue = btn_EmpNum.ClassId.Substring(valueIndex);
                    ratings.answers.aa_Employee.AnswerValue = answerValue;
                    ratings.answers.questionRef.pageRef.page.AddToUpdateAppraisalAnswersList(ratings.answers.aa_Employee);
                    // Number-rating averages are limited to this question's section, unlike the
                    // generic aggregates below; QuestionType and QuestionParameters are both
                    // matched as substrings.
                    using (IEnumerator<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions> enumerator = ratings.answers.questionRef.pageRef.page.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions c) => c.QuestionType.Contains("NumberRatingAverage") && c.QuestionParameters.Contains(ratings.answers.questionRef.aq.AppraisalQuestionId.ToString()) && c.Target.Contains("Employee") && c.AppraisalSectionId == ratings.answers.questionRef.aq.AppraisalSectionId).GetEnumerator())

                        while (enumerator.MoveNext())
                        {
                            Bravatec.Core.Models.Sql.Tables.AppraisalQuestions aq_Avg = enumerator.Current;
                            // These hold the average question's own answers, not this question's;
                            // no record is created here, so either may stay null.
                            Bravatec.Core.Models.Sql.Tables.AppraisalAnswers aa_Employee = null;
                            Bravatec.Core.Models.Sql.Tables.AppraisalAnswers aa_Manager = null;
                            // b_EmployeeEdit was already true to enter the outer branch, so this
                            // lookup always runs; the manager lookup runs only when b_ManagerEdit
                            // is set.
                            if (ratings.answers.questionRef.pageRef.page.b_EmployeeEdit)
                            {
                                aa_Employee = ratings.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                                if (aa_Employee == null)
                                {
                                    aa_Employee = ratings.answers.questionRef.pageRef.page.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.EmployeeMultiUserId);
                                }
                            }
                            if (ratings.answers.questionRef.pageRef.page.b_ManagerEdit)
                            {
                                aa_Manager = ratings.answers.questionRef.pageRef.page.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid);
                                if (aa_Manager == null)
                                {
                                    aa_Manager = ratings.answers.questionRef.pageRef.page.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == ratings.answers.questionRef.pageRef.page.aav_Assign.ManagerAnswerMuid);
                                }
                            }
                            // Receives the average question with its employee and manager answers,
                            // either of which may be null.
                            ratings.answers.questionRef.pageRef.page.UpdateNumberRatingAverage(aq_Avg, aa_Employee, aa_Manager);
                        }
                    // Same five-type filter as the employee slider for "Employee" targets, not
                    // limited to this section.
                    foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in ratings.answers.questionRef.pageRef.page.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                    {
                        "SliderRatingAverage",
                        "GenericAverage",
                        "GenericAverageNoComments",
                        "GenericSum",
                        "GenericSumNoComments"
                    }.Contains(f.QuestionType) && f.QuestionParameters.Contains(ratings.answers.questionRef.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Employee")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                    {
                        ratings.answers.questionRef.pageRef.page.UpdateGenericSumAndAverage(appraisalQuestions);
                    }
                    // Only the number-button path runs the talent-rating check, after every
                    // average and aggregate is refreshed.
                    ratings.answers.questionRef.pageRef.page.CheckTalentRatingParamsAndUpdate();
                    // The nine-box check runs last, with this question's id.
                    ratings.answers.questionRef.pageRef.page.CheckNineBoxGrid(ratings.answers.questionRef.aq.AppraisalQuestionId);
                }
            }
        }
    }
}
