/*
 * Event handlers for an appraisal page that turn control input into pending changes to answer and
 * objective records. They share page fields: the current question (aq), the assignment
 * (aav_Assign), the cached employee and manager answers (aa_Employee, aa_Manager), and the loaded
 * and updated record lists. Each answer handler resolves its record in a fixed order: first the
 * pending updated list, then the loaded list, and otherwise a new record with id 0. It then writes
 * AnswerValue and queues the record through AddToUpdateAppraisalAnswersList. The objective pickers
 * find their record by the id after the underscore in their ClassId.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;

namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : MenuContainerPage
    {
		/// <summary>
		/// Acts only when the switch turns on and the user picks "Yes" in the sheet titled
		/// sa_Parameters[1]. The manager answer is queued, the assignment is stamped Complete with
		/// the local time, and SaveNextAnswer(true) runs. The switch is then disabled so completion
		/// cannot be repeated, and the status update is sent.
		/// </summary>
		async void Sw_Toggled(object sender, ToggledEventArgs e)
		{
			
			if (sw.IsToggled == true)
			{
				string s_Answer = await DisplayActionSheet(sa_Parameters[1], null, null, "Yes", "No");
				if (s_Answer == "Yes")
				{
					aa_Manager.AnswerValue = "Yes";
					AddToUpdateAppraisalAnswersList(aa_Manager);
					aav_Assign.AppraisalStatus = "Complete";
					aav_Assign.CompleteDate = DateTime.Now;
					SaveNextAnswer(true);
					sw.IsEnabled = false;
					CallUpdateAppraisalStatus(aav_Assign.AppraisalStatus, true);
				}
				else
				{
					// Setting the switch back raises Toggled again, and that second call does
					// nothing because IsToggled is false.
					sw.IsToggled = false;
				}
			}
		}

		/// <summary>
		/// Resolves aa_Employee only once per page state; later date changes reuse the cached
		/// record.
		/// </summary>
		private void Dp_Employee_DateSelected(object sender, DateChangedEventArgs e)
		{
			if (aa_Employee == null)
			{
				aa_Employee = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
				if (aa_Employee == null)
				{
					aa_Employee = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
				}

				if (aa_Employee == null)
				{
					aa_Employee = new AppraisalAnswers()
					{
						AppraisalAnswerId = 0,
						AppraisalAssignId = aav_Assign.AppraisalAssignId,
						AppraisalQuestionId = aq.AppraisalQuestionId,
						MultiUserId = aav_Assign.EmployeeMultiUserId,
						Comments = "",
						AnswerOveridden = 0
					};
				}
			}

			// The stored text is day/month/year with zero padding, so the fourth of a month in May
			// gives "04/05/" plus the year.
			aa_Employee.AnswerValue = dp_Employee.Date.ToString("dd/MM/yyyy");
			AddToUpdateAppraisalAnswersList(aa_Employee);
		}

		private void Dp_Manager_DateSelected(object sender, DateChangedEventArgs e)
		{
			if (aa_Manager == null)
			{
				// Matches on ManagerAnswerMuid, not a manager id field, so the record belongs to
				// whoever answers for the manager.
				aa_Manager = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
				if (aa_Manager == null)
				{
					aa_Manager = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.ManagerAnswerMuid);
				}

				if (aa_Manager == null)
				{
					aa_Manager = new AppraisalAnswers()
					{
						AppraisalAnswerId = 0,
						AppraisalAssignId = aav_Assign.AppraisalAssignId,
						AppraisalQuestionId = aq.AppraisalQuestionId,
						MultiUserId = aav_Assign.ManagerAnswerMuid,
						Comments = "",
						AnswerOveridden = 0
					};
				}
			}
			aa_Manager.AnswerValue = dp_Manager.Date.ToString("dd/MM/yyyy");
			AddToUpdateAppraisalAnswersList(aa_Manager);
		}

		/// <summary>
		/// Ignored unless employee editing is allowed. Each star's ClassId ends in its number after
		/// the first underscore, and every child of the parent layout must be an Image or the cast
		/// fails.
		/// </summary>
		private void Tap_Emp_Tapped(object x)
		{
			if (b_EmployeeEdit)
			{
				StackLayout slEmp = (StackLayout)img_Emp.Parent;
				// For "Star_3" this gives 3; with no underscore, IndexOf gives -1 and the whole
				// ClassId is parsed.
				int iSelected = Convert.ToInt32(img_Emp.ClassId.Substring(img_Emp.ClassId.IndexOf("_") + 1));
				foreach (Image a in slEmp.Children)
				{
					int iCurrent = Convert.ToInt32(a.ClassId.Substring(a.ClassId.IndexOf("_") + 1));
					// Fills stars up to the tapped one, so tapping 3 of 5 shows stars 1 to 3 as
					// starPic2 and stars 4 and 5 as starPic1.
					if (iCurrent <= iSelected)
					{
						a.Source = ImageSource.FromResource(starPic2);
					}
					else
					{
						a.Source = ImageSource.FromResource(starPic1);
					}
				}

				if (aa_Employee == null)
				{
					aa_Employee = l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
					if (aa_Employee == null)
					{
						aa_Employee = l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == aav_Assign.EmployeeMultiUserId);
					}

					if (aa_Employee == null)
					{
						aa_Employee = new AppraisalAnswers()
						{
							AppraisalAnswerId = 0,
							AppraisalAssignId = aav_Assign.AppraisalAssignId,
							AppraisalQuestionId = aq.AppraisalQuestionId,
							MultiUserId = aav_Assign.EmployeeMultiUserId,
							Comments = "",
							AnswerOveridden = 0
						};
					}
				}
				// The rating is stored as its number in text, for example "3".
				aa_Employee.AnswerValue = iSelected.ToString();
				AddToUpdateAppraisalAnswersList(aa_Employee);


				// Only the first such question in the current section (i_Section) is recalculated.
				if (l_AppraisalQuestions.Count(c => c.QuestionType.Contains("StarRatingAveragePercentage") && c.AppraisalSectionId == i_Section) > 0)
				{
					AppraisalQuestions StarAvgPerc = l_AppraisalQuestions.First(f => f.QuestionType.Contains("StarRatingAveragePercentage") && f.AppraisalSectionId == i_Section);
					UpdateStarRatingAveragePercentage(StarAvgPerc, aa_Employee, aa_Manager);
				}

				// "StarRatingAveragePercentage" types are excluded here, as the check above
				// handles them.
				if (l_AppraisalQuestions.Count(c => c.QuestionType.Contains("StarRatingAverage") && !c.QuestionType.Contains("StarRatingAveragePercentage") && c.AppraisalSectionId == i_Section) > 0)
				{
					AppraisalQuestions StarAvg = l_AppraisalQuestions.First(f => f.QuestionType.Contains("StarRatingAverage") && !f.QuestionType.Contains("StarRatingAveragePercentage") && f.AppraisalSectionId == i_Section);
					UpdateStarRatingAverage(StarAvg, aa_Employee, aa_Manager);
				}

				// Finds aggregate questions aimed at the employee whose QuestionParameters text
				// contains this question's id as a substring.
				List<AppraisalQuestions> aq_Averages = l_AppraisalQuestions.Where(c => (c.QuestionType == "SliderRatingAverage" || c.QuestionType == "GenericAverage" || c.QuestionType == "GenericAverageNoComments" || c.QuestionType == "GenericSum" || c.QuestionType == "GenericSumNoComments") && c.QuestionParameters.Contains(aq.AppraisalQuestionId.ToString()) && c.Target.Contains("Employee")).ToList();
				foreach (AppraisalQuestions a in aq_Averages)
				{
					UpdateGenericSumAndAverage(a);
				}

				if (l_AppraisalQuestions.Count(c => c.QuestionType.Contains("Talent")) > 0)
				{
					UpdateSpiritTalentRating(as_Star);
				}

				// Runs after the answer and averages are updated, so these checks see the new
				// values.
				CheckTalentRatingParamsAndUpdate();
				CheckNineBoxGrid(aq.AppraisalQuestionId);
			}
		}

		/// <summary>
		/// SelectedIndex -1 means nothing is selected, for example after the items are cleared, so
		/// no change is recorded.
		/// </summary>
		private void P_ObjStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
			if(p_ObjStatus.SelectedIndex != -1)
			{ 
                string s_Class = p_ObjStatus.ClassId.Substring(p_ObjStatus.ClassId.IndexOf("_") + 1);
                AppraisalObjectives Obj = null;
                // A pending edit takes priority over the loaded copy, so repeated changes build on
                // the same record; each list must hold exactly one match.
                if (l_UpdatedAppraisalObjectives.Count(c => c.AppraisalObjectiveId.ToString() == s_Class) == 1)
                {
                    Obj = l_UpdatedAppraisalObjectives.First(f => f.AppraisalObjectiveId.ToString() == s_Class);
                }
                else if(l_AppraisalObjectives.Count(c => c.AppraisalObjectiveId.ToString() == s_Class) == 1)
                {
                    Obj = l_AppraisalObjectives.First(f => f.AppraisalObjectiveId.ToString() == s_Class);
                }
                Obj.Status = p_ObjStatus.Items[p_ObjStatus.SelectedIndex];

				// For this one MultiId, a Postponed status on a Cote Objective is stored as Not
				// Met.
				if(DataManager.MultiUser.MultiId == 103781)
				{
					if (Obj.Status == "Postponed" && ao_ObjectiveData.ObjectiveType.Contains("Cote Objective"))
					{
						Obj.Status = "Not Met";
					}
				}
				
                AddToUpdateAppraisalObjectivesList(Obj);
			}
		}

		private void P_CompletionType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (p_CompletionType.SelectedIndex != -1)
			{
				// Only the "Set date" item shows the date rows; every other completion type hides
				// them.
				bool b_SetDateVisible = p_CompletionType.Items[p_CompletionType.SelectedIndex].ToString() == "Set date" ? true : false;

				// The date grids are siblings of the picker's parent Grid inside the enclosing
				// StackLayout, keyed by ClassId with ao's id. First throws if either grid is
				// missing.
				Grid g_TargetDate = (Grid)((StackLayout)((Grid)p_CompletionType.Parent).Parent).Children.First(f => f is Grid && f.ClassId == "TargetCompletionDate_" + ao.AppraisalObjectiveId.ToString());
				Grid g_ActualDate = (Grid)((StackLayout)((Grid)p_CompletionType.Parent).Parent).Children.First(f => f is Grid && f.ClassId == "ActualCompletionDate_" + ao.AppraisalObjectiveId.ToString());
				g_TargetDate.IsVisible = b_SetDateVisible == true ? true : false;
				g_ActualDate.IsVisible = b_SetDateVisible == true ? true : false;

				string s_Class = p_CompletionType.ClassId.Substring(p_CompletionType.ClassId.IndexOf("_") + 1);
				AppraisalObjectives Obj = null;
				if (l_UpdatedAppraisalObjectives.Count(c => c.AppraisalObjectiveId.ToString() == s_Class) == 1)
				{
					Obj = l_UpdatedAppraisalObjectives.First(f => f.AppraisalObjectiveId.ToString() == s_Class);
				}
				else if (l_AppraisalObjectives.Count(c => c.AppraisalObjectiveId.ToString() == s_Class) == 1)
				{
					Obj = l_AppraisalObjectives.First(f => f.AppraisalObjectiveId.ToString() == s_Class);
				}
				Obj.CompletionType = p_CompletionType.Items[p_CompletionType.SelectedIndex];
				AddToUpdateAppraisalObjectivesList(Obj);
			}
		}
    }
}
