/*
 * Keeps the page's lists of pending changes current and recomputes questions whose value is the
 * sum or average of other questions. An objective edit is merged into l_UpdatedAppraisalObjectives
 * by id, may enable the save button, and refreshes the submit button text. A sum or average
 * question combines the employee's answers to the questions it links to, then the manager's. Each
 * result goes into d_ValSlider or d_ManValSlider and is queued as an answer when that side is
 * editing. The question's employee and manager grids in the page are then swapped for newly built
 * ones.
 */
using Bravatec.Xamarin.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;

using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using SlideOverKit;

namespace Bravatec.Xamarin.Shell
{ 
public partial class AppraisalsContent : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
{
    /// <summary>
    /// Records an edited objective in l_UpdatedAppraisalObjectives, then updates the save button,
    /// the assignment status and the submit button to show that there are unsaved changes.
    /// </summary>
    internal void AddToUpdateAppraisalObjectivesList(Bravatec.Xamarin.Forms.AppraisalObjectives ao_Update)
    {
        // When l_AppraisalObjectives is null the id check is skipped and the item is appended as
        // it is.
        if (l_AppraisalObjectives != null)
        {

            // Matching is by AppraisalObjectiveId, so while l_AppraisalObjectives is set each
            // objective has at most one pending entry.
            if (l_UpdatedAppraisalObjectives.Count(c => c.AppraisalObjectiveId == ao_Update.AppraisalObjectiveId) == 0) { l_UpdatedAppraisalObjectives.Add(ao_Update); } // No then Add the item to the List

            else // Yes - then update the existing item in our local list with the new values
            {
                    // Copies the new values field by field onto the instance already in the list,
                    // so that entry keeps its place and stays the same object.
                    var ao_toUpdate = l_UpdatedAppraisalObjectives.First(f => f.AppraisalObjectiveId == ao_Update.AppraisalObjectiveId);
                    ao_toUpdate.ActionsFuture = ao_Update.ActionsFuture;
                    ao_toUpdate.ActionsPast = ao_Update.ActionsPast;
                    ao_toUpdate.ActualCompletionDate = ao_Update.ActualCompletionDate;
                    ao_toUpdate.CompleteDate = ao_Update.CompleteDate;
                    ao_toUpdate.CompletionType = ao_Update.CompletionType;
                    ao_toUpdate.EmployeeComments = ao_Update.EmployeeComments;
                    ao_toUpdate.EmployeeRating = ao_Update.EmployeeRating;
                    ao_toUpdate.ManagerComments = ao_Update.ManagerComments;
                    ao_toUpdate.ManagerRating = ao_Update.ManagerRating;
                    ao_toUpdate.Measure = ao_Update.Measure;
                    ao_toUpdate.Status = ao_Update.Status;
                    ao_toUpdate.SupportRequired = ao_Update.SupportRequired;
                    ao_toUpdate.TargetCompletionDate = ao_Update.TargetCompletionDate;
                }

            }
        else { l_UpdatedAppraisalObjectives.Add(ao_Update); } // No then Add the item to the List

        // Save is only switched on here, never off. It is enabled when submit is already enabled
        // or when the sign-off process has this link id.
        if (btn_Save.IsEnabled == false && btn_Submit.IsEnabled)
        {
            btn_Save.IsEnabled = true;
        }
        else if (btn_Save.IsEnabled == false && gl_SignOffProcess.Link_Id == 1390)
        {
            btn_Save.IsEnabled = true;
        }

        // Only an employee edit changes the status text shown on the assignment.
        if (b_EmployeeEdit)
        {
            aav_Assign.AppraisalStatus = "Edited by Employee"; // Employee is editing.
        }

        // Called after the status change so the submit text reflects the latest state.
        SubmitButtonText();
    }

    /// <summary>
    /// Computes the employee and manager totals for a sum or average question from the questions it
    /// links to, queues them as answers for whichever side is editing, and then rebuilds the
    /// question's grids.
    /// </summary>
    private void UpdateGenericSumAndAverage(Bravatec.Core.Models.Sql.Tables.AppraisalQuestions aq)
    {
        // QuestionParameters holds linked question ids split on commas or semicolons, e.g.
        // "12,15;18" gives ["12","15","18"]. Each id is later compared as a string against
        // AppraisalQuestionId.
        List<string> l_LinkedQuestionIds = aq.QuestionParameters.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        List<int> l_EmployeeValues = new List<int>();
        List<int> l_ManagerValues = new List<int>();
        double d_MinValue = 0d;
        double d_MaxValue = 1d;

        // Employee values of the linked questions
        foreach (var aqp in l_AppraisalQuestions)
        {
            if (l_LinkedQuestionIds.Contains(aqp.AppraisalQuestionId.ToString()))
            {
                double d_Min = 0d;
                double d_Max = 1d;
                // A linked question's parameters are read as "min-max". The minimum is only the
                // first character and the maximum is everything after the first '-'. For example,
                // "1-5" gives 1 and 5, and "10-20" gives 1 and 20. A failed parse sets the value
                // to 0.
                double.TryParse(aqp.QuestionParameters.Substring(0, 1), out d_Min);
                double.TryParse(aqp.QuestionParameters.Substring(aqp.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1), out d_Max);
                // The running range starts at 0..1 and only widens. A single character parses to
                // 0–9 or fails to 0, so d_MinValue stays 0.
                if (d_Min < d_MinValue) { d_MinValue = d_Min; }
                if (d_Max > d_MaxValue) { d_MaxValue = d_Max; }

                // Prefers a pending, non-blank answer by the employee, then a stored one. Either
                // source is used only when exactly one such answer exists.
                if (l_UpdatedAppraisalAnswers.Count(c => c.AppraisalQuestionId == aqp.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId && !string.IsNullOrWhiteSpace(c.AnswerValue)) == 1)
                {
                    var aa_Answer = l_UpdatedAppraisalAnswers.Single(s => s.AppraisalQuestionId == aqp.AppraisalQuestionId && s.MultiUserId == aav_Assign.EmployeeMultiUserId);
                    // AnswerValue must be integer text; Convert.ToInt32 throws on text such as
                    // "3.5".
                    l_EmployeeValues.Add(Convert.ToInt32(aa_Answer.AnswerValue));
                }
                else if (l_AppraisalAnswers.Count(c => c.AppraisalQuestionId == aqp.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId && !string.IsNullOrWhiteSpace(c.AnswerValue)) == 1)
                {
                    var aa_Answer = l_AppraisalAnswers.Single(s => s.AppraisalQuestionId == aqp.AppraisalQuestionId && s.MultiUserId == aav_Assign.EmployeeMultiUserId);
                    l_EmployeeValues.Add(Convert.ToInt32(aa_Answer.AnswerValue));
                }
                else
                {
                    // A linked question with no usable answer adds the rounded running minimum,
                    // which counts toward the sum and pulls the average down.
                    l_EmployeeValues.Add(Convert.ToInt32(Math.Round(d_MinValue)));
                }
            }
        }

        // Reset on each call, so an empty linked list leaves the value at 0 unless an overridden
        // answer supplies one.
        d_ValSlider = 0d;
        double d_EmployeeTotal = 0d;
        if (l_EmployeeValues.Count > 0)
        {
            d_ValSlider = Convert.ToDouble(l_EmployeeValues.Min());
            // Question types not listed leave the total at 0.
            switch (aq.QuestionType)
            {
                case "GenericSum":
                case "GenericSumNoComments":
                    d_EmployeeTotal = l_EmployeeValues.Sum();
                    break;
                case "GenericAverage":
                case "GenericAverageNoComments":
                case "SliderRatingAverage":
                    // Math.Round uses banker's rounding by default. For example, 3,4,4 averages
                    // 3.67 and gives 4, while 2,3 averages 2.5 and gives 2.
                    d_EmployeeTotal = Math.Round(l_EmployeeValues.Average());
                    break;
            }
        }

        // Looks for the question's own answer. It takes a pending non-blank answer first and falls
        // back to the stored one even if that is blank.
        var aa_Employee = l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == aq.AppraisalQuestionId && f.MultiUserId == aav_Assign.EmployeeMultiUserId && !string.IsNullOrWhiteSpace(f.AnswerValue));
        if (aa_Employee == null)
        {
            aa_Employee = l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == aq.AppraisalQuestionId && f.MultiUserId == aav_Assign.EmployeeMultiUserId);
        }

        if (aa_Employee != null)
        {
            // An overridden answer takes precedence over the computed total. If its text does not
            // parse, the value becomes 0.
            if (aa_Employee.AnswerOveridden.HasValue && aa_Employee.AnswerOveridden.Value == 1)
            {
                double.TryParse(aa_Employee.AnswerValue, out d_ValSlider);
            }
            else if (l_EmployeeValues.Count > 0)
            {
                d_ValSlider = d_EmployeeTotal;
            }
        }
        else if (l_EmployeeValues.Count > 0)
        {
            d_ValSlider = d_EmployeeTotal;
        }

        if (b_EmployeeEdit)
        {
            if (aa_Employee == null)
            {
                // A new answer gets id 0 and AnswerOveridden 0, so the next recomputation replaces
                // its value with the computed total.
                aa_Employee = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers() { AppraisalAnswerId = 0, AppraisalAssignId = aav_Assign.AppraisalAssignId, AppraisalQuestionId = aq.AppraisalQuestionId, MultiUserId = aav_Assign.EmployeeMultiUserId, Comments = "", AnswerOveridden = 0 };
            }
            // Stored as text in the current culture's number format.
            aa_Employee.AnswerValue = d_ValSlider.ToString();
            AddToUpdateAppraisalAnswersList(aa_Employee);
        }

        // Manager values of the linked questions
        foreach (var aqp in l_AppraisalQuestions)
        {
            // Repeats the employee pass for ManagerAnswerMuid. d_MinValue and d_MaxValue are not
            // reset, so they carry over the range found in the employee pass.
            if (l_LinkedQuestionIds.Contains(aqp.AppraisalQuestionId.ToString()))
            {
                double d_Min = 0d;
                double d_Max = 1d;
                double.TryParse(aqp.QuestionParameters.Substring(0, 1), out d_Min);
                double.TryParse(aqp.QuestionParameters.Substring(aqp.QuestionParameters.IndexOf("-", StringComparison.Ordinal) + 1), out d_Max);
                if (d_Min < d_MinValue) { d_MinValue = d_Min; }
                if (d_Max > d_MaxValue) { d_MaxValue = d_Max; }

                if (l_UpdatedAppraisalAnswers.Count(c => c.AppraisalQuestionId == aqp.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid && !string.IsNullOrWhiteSpace(c.AnswerValue)) == 1)
                {
                    var aa_Answer = l_UpdatedAppraisalAnswers.Single(s => s.AppraisalQuestionId == aqp.AppraisalQuestionId && s.MultiUserId == aav_Assign.ManagerAnswerMuid);
                    l_ManagerValues.Add(Convert.ToInt32(aa_Answer.AnswerValue));
                }
                else if (l_AppraisalAnswers.Count(c => c.AppraisalQuestionId == aqp.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid && !string.IsNullOrWhiteSpace(c.AnswerValue)) == 1)
                {
                    var aa_Answer = l_AppraisalAnswers.Single(s => s.AppraisalQuestionId == aqp.AppraisalQuestionId && s.MultiUserId == aav_Assign.ManagerAnswerMuid);
                    l_ManagerValues.Add(Convert.ToInt32(aa_Answer.AnswerValue));
                }
                else
                {
                    l_ManagerValues.Add(Convert.ToInt32(Math.Round(d_MinValue)));
                }
            }
        }

        // Manager results follow the same rules as the employee results above and go into
        // d_ManValSlider.
        d_ManValSlider = 0d;
        double d_ManagerTotal = 0d;
        if (l_ManagerValues.Count > 0)
        {
            d_ManValSlider = Convert.ToDouble(l_ManagerValues.Min());
            switch (aq.QuestionType)
            {
                case "GenericSum":
                case "GenericSumNoComments":
                    d_ManagerTotal = l_ManagerValues.Sum();
                    break;
                case "GenericAverage":
                case "GenericAverageNoComments":
                case "SliderRatingAverage":
                    d_ManagerTotal = Math.Round(l_ManagerValues.Average());
                    break;
            }
        }

        // The same lookup and override rules as the employee answer, keyed on ManagerAnswerMuid.
        var aa_Manager = l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == aq.AppraisalQuestionId && f.MultiUserId == aav_Assign.ManagerAnswerMuid && !string.IsNullOrWhiteSpace(f.AnswerValue));
        if (aa_Manager == null)
        {
            aa_Manager = l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == aq.AppraisalQuestionId && f.MultiUserId == aav_Assign.ManagerAnswerMuid);
        }

        if (aa_Manager != null)
        {
            if (aa_Manager.AnswerOveridden.HasValue && aa_Manager.AnswerOveridden.Value == 1)
            {
                double.TryParse(aa_Manager.AnswerValue, out d_ManValSlider);
            }
            else if (l_ManagerValues.Count > 0)
            {
                d_ManValSlider = d_ManagerTotal;
            }
        }
        else if (l_ManagerValues.Count > 0)
        {
            d_ManValSlider = d_ManagerTotal;
        }

        // Queued only when the manager side is editable.
        if (b_ManagerEdit)
        {
            if (aa_Manager == null)
            {
                aa_Manager = new Bravatec.Core.Models.Sql.Tables.AppraisalAnswers() { AppraisalAnswerId = 0, AppraisalAssignId = aav_Assign.AppraisalAssignId, AppraisalQuestionId = aq.AppraisalQuestionId, MultiUserId = aav_Assign.ManagerAnswerMuid, Comments = "", AnswerOveridden = 0 };
            }
            aa_Manager.AnswerValue = d_ManValSlider.ToString();
            AddToUpdateAppraisalAnswersList(aa_Manager);
        }

        // Runs after d_ValSlider and d_ManValSlider are set, so the rebuilt grids are made after
        // both values are final.
        UpdateGenericSumAverageQuestionGrid(aq);
    }

    /// <summary>
    /// Replaces the employee and manager grids of one question in the page with newly built ones
    /// and then rechecks the nine-box grid for that question.
    /// </summary>
    private void UpdateGenericSumAverageQuestionGrid(Bravatec.Core.Models.Sql.Tables.AppraisalQuestions aq)
    {
        // The question's outer Grid and its inner StackLayout are both found by a ClassId equal to
        // the question id. If either is missing, the method returns without changing anything.
        var g_Question = sl_AppraisalQuestions.Children.FirstOrDefault(f => f is Grid && f.ClassId == aq.AppraisalQuestionId.ToString()) as Grid;
        if (g_Question == null)
        {
            return;
        }

        var sl_Ques = g_Question.Children.FirstOrDefault(f => f is StackLayout && f.ClassId == aq.AppraisalQuestionId.ToString()) as StackLayout;
        if (sl_Ques == null)
        {
            return;
        }

        // Builds the new grids once and matches them to the existing children by ClassId.
        List<Grid> l_Grids = GenericSumandAverageGrid(aq);

        for (int i = 0; i < sl_Ques.Children.Count; i++)
        {
            var v_Child = sl_Ques.Children[i];
            if (v_Child is Grid)
            {
                // Only children whose ClassId is "Emp" or "Man" followed by the question id are
                // replaced, e.g. "Emp42" and "Man42". If no new grid has that ClassId,
                // FirstOrDefault puts null in that slot.
                if (v_Child.ClassId == "Emp" + aq.AppraisalQuestionId.ToString() || v_Child.ClassId == "Man" + aq.AppraisalQuestionId.ToString())
                {
                    sl_Ques.Children[i] = l_Grids.FirstOrDefault(t => t.ClassId == v_Child.ClassId);
                }
            }
        }

        // Called with the question id after the grids have been replaced.
        CheckNineBoxGrid(aq.AppraisalQuestionId);
    }
}
}
