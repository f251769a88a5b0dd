using System;
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        private sealed partial class go
        {
            /// <summary>
            /// Handles a manager comment edit. The answer is looked up once and kept in aa_Manager,
            /// so later keystrokes update that same object instead of searching again.
            /// </summary>
            internal void dws(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
            {
                if (dwr.dwh.aa_Manager == null)
                {
                    // Count == 1 is required, so when two or more queued answers match, a new
                    // answer is created instead of reusing one of them.
                    if (dwr.dwh.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Count((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == dwr.dwh.dvk.aq.AppraisalQuestionId && c.MultiUserId == dwr.dwh.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid) == 1)
                    {
                        dwr.dwh.aa_Manager = dwr.dwh.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.First((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == dwr.dwh.dvk.aq.AppraisalQuestionId && f.MultiUserId == dwr.dwh.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid);
                        // An answer already queued for this question and manager is reused, and
                        // its Comments are overwritten with only the current dated entry. The
                        // existing-comments prefix is not added on this path.
                        dwr.dwh.aa_Manager.Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                    }
                    else
                    {
                        dwr.dwh.aa_Manager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = dwr.dwh.dvk.dpg.dnp.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = dwr.dwh.dvk.aq.AppraisalQuestionId,
                            MultiUserId = dwr.dwh.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid,
                            Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~",
                            AnswerValue = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                else
                {
                    // Editing an existing answer rebuilds Comments from the stored prefix plus one
                    // new dated entry. Each keystroke replaces the entry instead of appending
                    // another, so a single editing session leaves exactly one "dd/MM/yyyy - text~"
                    // segment after the earlier comments.
                    dwr.dwh.aa_Manager.Comments = this.dwr.s_ExistingManComments + System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                }
                dwr.dwh.dvk.dpg.dnp.AddToUpdateAppraisalAnswersList(dwr.dwh.aa_Manager);
            }
        }

        private sealed class gp
        {
            public Bravatec.Xamarin.Forms.EditorAutoHeight ed;
            public gj dwt;

            public gp()
            {
            }

            /// <summary>
            /// Handles a line manager comment edit. Unlike the manager handler, it never looks in
            /// the queued or loaded answers first. The first edit always creates a new answer.
            /// </summary>
            internal void dwu(object sender, global::Xamarin.Forms.TextChangedEventArgs e)
            {
                if (dwt.dwh.aa_LineManager == null)
                {
                    dwt.dwh.aa_LineManager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                    {
                        AppraisalAnswerId = 0,
                        AppraisalAssignId = dwt.dwh.dvk.dpg.dnp.aav_Assign.AppraisalAssignId,
                        AppraisalQuestionId = dwt.dwh.dvk.aq.AppraisalQuestionId,
                        MultiUserId = dwt.dwh.dvk.dpg.dnp.aav_Assign.LineManagerMultiUserId.Value,
                        Comments = System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~",
                        AnswerValue = "",
                        AnswerOveridden = 0
                    };
                }
                else
                {
                    // As with manager comments, the stored prefix plus one dated entry replaces
                    // Comments on each keystroke. Entries are separated by "~".
                    dwt.dwh.aa_LineManager.Comments = this.dwt.s_ExistingComments + System.DateTime.Now.ToString("dd/MM/yyyy") + " - " + this.ed.Text + "~";
                }
                dwt.dwh.dvk.dpg.dnp.AddToUpdateAppraisalAnswersList(dwt.dwh.aa_LineManager);
            }
        }

        private sealed class gq
        {
            public global::Xamarin.Forms.Label lbl_EmpSliderValue;
            public gk dwv;

            public gq()
            {
            }

            /// <summary>
            /// Handles the employee rating slider. The value is rounded to a whole number before it
            /// is displayed or stored.
            /// </summary>
            internal void dww(object sender, global::Xamarin.Forms.ValueChangedEventArgs e)
            {
                double roundedValue = Math.Round(e.NewValue);
                // The text after the first "-" in QuestionParameters is shown as the maximum, so
                // parameters "1-10" with a slider at 6.4 display "6 / 10". With no "-", IndexOf
                // returns -1 and the whole parameter string is shown.
                this.lbl_EmpSliderValue.Text = roundedValue + " / " + this.dwv.dwi.dvk.aq.QuestionParameters.Substring(this.dwv.dwi.dvk.aq.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1);
                if (this.dwv.dwi.aa_Employee == null)
                {
                    // Lookup order: the queued updated answers first, then the loaded answers,
                    // then a new answer. This keeps unsaved edits from being replaced by the
                    // loaded copy.
                    this.dwv.dwi.aa_Employee = this.dwv.dwi.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.dwv.dwi.dvk.aq.AppraisalQuestionId && f.MultiUserId == this.dwv.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                    if (this.dwv.dwi.aa_Employee == null)
                    {
                        this.dwv.dwi.aa_Employee = this.dwv.dwi.dvk.dpg.dnp.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.dwv.dwi.dvk.aq.AppraisalQuestionId && f.MultiUserId == this.dwv.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                    }
                    if (this.dwv.dwi.aa_Employee == null)
                    {
                        this.dwv.dwi.aa_Employee = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = this.dwv.dwi.dvk.dpg.dnp.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = this.dwv.dwi.dvk.aq.AppraisalQuestionId,
                            MultiUserId = this.dwv.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId,
                            Comments = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                this.dwv.dwi.aa_Employee.AnswerValue = roundedValue.ToString();
                this.dwv.dwi.dvk.dpg.dnp.AddToUpdateAppraisalAnswersList(this.dwv.dwi.aa_Employee);
                // Only dependent questions targeting the employee are recalculated. A dependency
                // is detected by substring, so question id 12 also matches parameters that contain
                // 112 or 120.
                foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in this.dwv.dwi.dvk.dpg.dnp.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                {
                    "SliderRatingAverage",
                    "GenericAverage",
                    "GenericAverageNoComments",
                    "GenericSum",
                    "GenericSumNoComments"
                }.Contains(f.QuestionType) && f.QuestionParameters.Contains(this.dwv.dwi.dvk.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Employee")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                {
                    // The answer is queued above before recalculation, so the sums and averages
                    // read the new value.
                    this.dwv.dwi.dvk.dpg.dnp.UpdateGenericSumAndAverage(appraisalQuestions);
                }
                this.dwv.dwi.dvk.dpg.dnp.CheckNineBoxGrid(this.dwv.dwi.dvk.aq.AppraisalQuestionId);
            }
        }

        private sealed class gs
        {
            public global::Xamarin.Forms.Label lbl_ManSliderValue;
            public gk dwx;

            public gs()
            {
            }

            /// <summary>
            /// Handles the manager rating slider.
            /// </summary>
            internal void dwy(object sender, global::Xamarin.Forms.ValueChangedEventArgs e)
            {
                double roundedValue = Math.Round(e.NewValue);
                this.lbl_ManSliderValue.Text = roundedValue + " / " + this.dwx.dwi.dvk.aq.QuestionParameters.Substring(this.dwx.dwi.dvk.aq.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1);
                // Here the dependent questions are recalculated before the manager answer gets the
                // new value and is queued. Whether the totals see the current or the previous
                // slider value depends on how UpdateGenericSumAndAverage reads answers.
                foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in this.dwx.dwi.dvk.dpg.dnp.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                {
                    "SliderRatingAverage",
                    "GenericAverage",
                    "GenericAverageNoComments",
                    "GenericSum",
                    "GenericSumNoComments"
                }.Contains(f.QuestionType) && f.QuestionParameters.Contains(this.dwx.dwi.dvk.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Manager")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                {
                    this.dwx.dwi.dvk.dpg.dnp.UpdateGenericSumAndAverage(appraisalQuestions);
                }
                if (this.dwx.dwi.aa_Manager == null)
                {
                    this.dwx.dwi.aa_Manager = this.dwx.dwi.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.dwx.dwi.dvk.aq.AppraisalQuestionId && f.MultiUserId == this.dwx.dwi.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid);
                    if (this.dwx.dwi.aa_Manager == null)
                    {
                        this.dwx.dwi.aa_Manager = this.dwx.dwi.dvk.dpg.dnp.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == this.dwx.dwi.dvk.aq.AppraisalQuestionId && f.MultiUserId == this.dwx.dwi.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid);
                    }
                    if (this.dwx.dwi.aa_Manager == null)
                    {
                        this.dwx.dwi.aa_Manager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                        {
                            AppraisalAnswerId = 0,
                            AppraisalAssignId = this.dwx.dwi.dvk.dpg.dnp.aav_Assign.AppraisalAssignId,
                            AppraisalQuestionId = this.dwx.dwi.dvk.aq.AppraisalQuestionId,
                            MultiUserId = this.dwx.dwi.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid,
                            Comments = "",
                            AnswerOveridden = 0
                        };
                    }
                }
                this.dwx.dwi.aa_Manager.AnswerValue = roundedValue.ToString();
                this.dwx.dwi.dvk.dpg.dnp.AddToUpdateAppraisalAnswersList(this.dwx.dwi.aa_Manager);
                // The nine-box grid check runs after the answer is queued, so it sees the new
                // rating.
                this.dwx.dwi.dvk.dpg.dnp.CheckNineBoxGrid(this.dwx.dwi.dvk.aq.AppraisalQuestionId);
            }
        }

        private sealed partial class gt
        {
            public global::Xamarin.Forms.Button btn_EmpNum;
            public string NumberBg;
            public string NumberDescription;
            public global::Xamarin.Forms.Button btn_ManNum;
            public gk dwz;

            public gt()
            {
            }

            /// <summary>
            /// Handles a number-button rating. It does nothing unless the employee may edit, which
            /// also covers the manager answers read in the average loop below.
            /// </summary>
            internal void dxa(object sender, EventArgs e)
            {
                if (dwz.dwi.dvk.dpg.dnp.b_EmployeeEdit)
                {
                    global::Xamarin.Forms.StackLayout parent = btn_EmpNum.Parent as global::Xamarin.Forms.StackLayout;
                    // Every child of the parent is cast to Button, so the parent must contain only
                    // buttons. Otherwise the cast throws.
                    foreach (global::Xamarin.Forms.Button button in parent.Children)
                    {
                        // Buttons are matched by ClassId. The chosen button gets its own colour
                        // and all the others are greyed.
                        if (button.ClassId == btn_EmpNum.ClassId)
                        {
                            button.BackgroundColor = global::Xamarin.Forms.Color.FromHex(NumberBg);
                        }
                        else
                        {
                            button.BackgroundColor = global::Xamarin.Forms.Color.FromHex("#C0C0C0");
                        }
                    }
                    global::Xamarin.Forms.StackLayout stackLayout = (parent.Parent as global::Xamarin.Forms.StackLayout);

                    (stackLayout.Children.First((global::Xamarin.Forms.View f) => f.GetType().ToString().EndsWith("Label", StringComparison.Ordinal)) as global::Xamarin.Forms.Label).Text = NumberDescription;
                    if (dwz.dwi.aa_Employee == null)
                    {
                        dwz.dwi.aa_Employee = dwz.dwi.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == dwz.dwi.dvk.aq.AppraisalQuestionId && c.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                        if (dwz.dwi.aa_Employee == null)
                        {
                            dwz.dwi.aa_Employee = dwz.dwi.dvk.dpg.dnp.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers c) => c.AppraisalQuestionId == dwz.dwi.dvk.aq.AppraisalQuestionId && c.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                        }
                        if (dwz.dwi.aa_Employee == null)
                        {
                            dwz.dwi.aa_Employee = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers
                            {
                                AppraisalAnswerId = 0,
                                AppraisalAssignId = dwz.dwi.dvk.dpg.dnp.aav_Assign.AppraisalAssignId,
                                AppraisalQuestionId = dwz.dwi.dvk.aq.AppraisalQuestionId,
                                MultiUserId = dwz.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId,
                                Comments = "",
                                AnswerOveridden = 0
                            };
                        }
                    }
                    // ClassId holds a prefix and the value separated by the first "_", so "Emp_4"
                    // stores "4". Without "_", IndexOf gives -1 and the whole ClassId is stored.
                    int valueIndex = btn_EmpNum.ClassId.IndexOf("_", StringComparison.Ordinal) + 1;
                    string answerValue = btn_EmpNum.ClassId.Substring(valueIndex);
                    dwz.dwi.aa_Employee.AnswerValue = answerValue;
                    dwz.dwi.dvk.dpg.dnp.AddToUpdateAppraisalAnswersList(dwz.dwi.aa_Employee);
                    // Number-rating averages are only recalculated within the same section as this
                    // question. The slider-style totals below have no such limit.
                    using (IEnumerator<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions> enumerator = dwz.dwi.dvk.dpg.dnp.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions c) => c.QuestionType.Contains("NumberRatingAverage") && c.QuestionParameters.Contains(dwz.dwi.dvk.aq.AppraisalQuestionId.ToString()) && c.Target.Contains("Employee") && c.AppraisalSectionId == dwz.dwi.dvk.aq.AppraisalSectionId).GetEnumerator())

                        while (enumerator.MoveNext())
                        {
                            Bravatec.Core.Models.Sql.Tables.AppraisalQuestions aq_Avg = enumerator.Current;
                            Bravatec.Core.Models.Sql.Tables.AppraisalAnswers aa_Employee = null;
                            Bravatec.Core.Models.Sql.Tables.AppraisalAnswers aa_Manager = null;
                            // For each average question, the employee and manager answers are
                            // looked up only when that role is editable. Otherwise null is passed
                            // for that side.
                            if (dwz.dwi.dvk.dpg.dnp.b_EmployeeEdit)
                            {
                                aa_Employee = dwz.dwi.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                                if (aa_Employee == null)
                                {
                                    aa_Employee = dwz.dwi.dvk.dpg.dnp.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.EmployeeMultiUserId);
                                }
                            }
                            if (dwz.dwi.dvk.dpg.dnp.b_ManagerEdit)
                            {
                                aa_Manager = dwz.dwi.dvk.dpg.dnp.l_UpdatedAppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid);
                                if (aa_Manager == null)
                                {
                                    aa_Manager = dwz.dwi.dvk.dpg.dnp.l_AppraisalAnswers.Find((Bravatec.Core.Models.Sql.Tables.AppraisalAnswers f) => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == dwz.dwi.dvk.dpg.dnp.aav_Assign.ManagerAnswerMuid);
                                }
                            }
                            dwz.dwi.dvk.dpg.dnp.UpdateNumberRatingAverage(aq_Avg, aa_Employee, aa_Manager);
                        }
                    foreach (Bravatec.Core.Models.Sql.Tables.AppraisalQuestions appraisalQuestions in dwz.dwi.dvk.dpg.dnp.l_AppraisalQuestions.Where((Bravatec.Core.Models.Sql.Tables.AppraisalQuestions f) => new string[]
                    {
                        "SliderRatingAverage",
                        "GenericAverage",
                        "GenericAverageNoComments",
                        "GenericSum",
                        "GenericSumNoComments"
                    }.Contains(f.QuestionType) && f.QuestionParameters.Contains(dwz.dwi.dvk.aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Employee")).ToList<Bravatec.Core.Models.Sql.Tables.AppraisalQuestions>())
                    {
                        dwz.dwi.dvk.dpg.dnp.UpdateGenericSumAndAverage(appraisalQuestions);
                    }
                    // The talent rating is updated before the nine-box grid check, and both run
                    // after every average and sum has been recalculated.
                    dwz.dwi.dvk.dpg.dnp.CheckTalentRatingParamsAndUpdate();
                    dwz.dwi.dvk.dpg.dnp.CheckNineBoxGrid(dwz.dwi.dvk.aq.AppraisalQuestionId);
                }
            }
        }
    }
}
