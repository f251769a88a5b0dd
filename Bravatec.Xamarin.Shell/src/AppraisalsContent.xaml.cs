/*
 * Colours number-rating buttons for employee and manager answers, works out and stores the
 * selected square of automated nine-box grid questions, and maps star or heart ratings to text.
 * When a rated answer changes, CheckNineBoxGrid finds the automated grids that depend on that
 * question. UpdateNineBoxGrid then merges saved and pending answers for the editing role, and
 * GetNineBoxAutomatedValue turns them into a "column_row" position through GetAxisValue.
 * ChangeNineBoxSelected highlights that square and hands it to UpdateNineBoxAnswer. All of these
 * share the question and answer lists, the pending list l_UpdatedAppraisalAnswers, aav_Assign and
 * the b_EmployeeEdit and b_ManagerEdit flags, with employee edit always checked first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net.Http;

using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Classes;
using Bravatec.Xamarin.Forms.Helpers;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;
using Plugin.FilePicker.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json.Serialization;
using Plugin.FilePicker;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;

namespace Bravatec.Xamarin.Shell
{
	public partial class AppraisalsContent : MenuContainerPage
	{
		/// <summary>
		/// Colours the rating buttons in two parallel layouts, one for the employee and one for the
		/// manager. A button whose Text equals the stored answer gets the hex colour held in its
		/// AutomationId, and every other button turns grey. Both answers must be non-null, and both
		/// layouts must hold only Buttons. The manager layout is read with the employee layout's
		/// index, so it needs at least as many children.
		/// </summary>
		void SetNumberRatingSources(AppraisalQuestions aq, StackLayout sp_ENR, StackLayout sl_MNR, string EmployeeAnswer, string ManagerAnswer, List<string> l_Options)
		{

			string s_EmpSelected = "-1";
			string s_ManSelected = "-1";

			// Only the part before the first "~" and then before the first "?" is compared, so
			// "4~text" or "4?x" both become "4".
			if (EmployeeAnswer.Contains("~"))
			{
				EmployeeAnswer = EmployeeAnswer.Substring(0, EmployeeAnswer.IndexOf("~", StringComparison.Ordinal));
			}
			if (EmployeeAnswer.Contains("?"))
			{
				EmployeeAnswer = EmployeeAnswer.Substring(0, EmployeeAnswer.IndexOf("?", StringComparison.Ordinal));
			}

			if (ManagerAnswer.Contains("~"))
			{
				ManagerAnswer = ManagerAnswer.Substring(0, ManagerAnswer.IndexOf("~", StringComparison.Ordinal));
			}
			if (ManagerAnswer.Contains("?"))
			{
				ManagerAnswer = ManagerAnswer.Substring(0, ManagerAnswer.IndexOf("?", StringComparison.Ordinal));
			}


			// An empty answer leaves "-1", which marks "no selection" and greys every button in
			// that row.
			if (EmployeeAnswer.Length > 0)
			{
				s_EmpSelected = EmployeeAnswer;
			}
			if (ManagerAnswer.Length > 0)
			{
				s_ManSelected = ManagerAnswer;
			}


			// One index walks both layouts, so button i in the employee row pairs with button i in
			// the manager row.
			for (int i = 0; i < sp_ENR.Children.Count; i++)
			{


				// The match is an exact string comparison, so "4" and "4.0" do not match.
				if ((s_EmpSelected != "-1") && (s_EmpSelected == ((Button)sp_ENR.Children[i]).Text))
				{
					((Button)sp_ENR.Children[i]).BackgroundColor = Color.FromHex(((Button)sp_ENR.Children[i]).AutomationId);
				}
				else
				{
					((Button)sp_ENR.Children[i]).BackgroundColor = Color.FromHex("#C0C0C0");
				}

				if ((s_ManSelected != "-1") && (s_ManSelected == ((Button)sl_MNR.Children[i]).Text))
				{
					Color c_Color = Color.FromHex(((Button)sl_MNR.Children[i]).AutomationId);
					((Button)sl_MNR.Children[i]).BackgroundColor = c_Color;
				}
				else
				{
					((Button)sl_MNR.Children[i]).BackgroundColor = Color.FromHex("#C0C0C0");
				}




				if (s_EmpSelected != "-1")
				{
					foreach (string s_Option in l_Options)
					{
						if (s_Option.Contains("="))
						{
							string s_NumberDescription = s_Option.Substring(0, s_Option.IndexOf('='));
							string s_Name = s_Option.Substring(s_Option.IndexOf('=') + 1);
						}
					}

				}
				else
				{
					// With no employee selection the description label is cleared; this runs once
					// per button, and the result is the same each time.
					lbl_EmpNumberDesc.Text = "";
				}
				if (s_ManSelected != "-1")
				{
					foreach (string s_Option in l_Options)
					{
						if (s_Option.Contains("="))
						{
							string s_NumberDescription = s_Option.Substring(0, s_Option.IndexOf('='));
							string s_Name = s_Option.Substring(s_Option.IndexOf('=') + 1);
						}
					}
				}
				else
				{
					// With no manager selection the manager's description label is cleared in the
					// same way.
					lbl_ManNumberDesc.Text = "";
				}

			}


		}

        /// <summary>
        /// Picks questions of type "9 Box Grid" whose raw parameter JSON contains the text
        /// "Automated" anywhere, which is a plain substring test. It deserializes each one and
        /// recalculates the grid when the changed question id appears in either axis's QuestionIds.
        /// A question that feeds several grids updates each of them in turn.
        /// </summary>
        private void CheckNineBoxGrid(int QuestionId)
        {
            // check if this question's id is in any of the nine box grid question params
            List<AppraisalQuestions> l_NineBoxQuestions = l_AppraisalQuestions.Where(q => q.QuestionType == "9 Box Grid" && q.QuestionParameters.Contains("Automated")).ToList();
            foreach(AppraisalQuestions nineBoxQuestion in l_NineBoxQuestions)
            {
                NineBoxParams Params = JsonConvert.DeserializeObject<NineBoxParams>(nineBoxQuestion.QuestionParameters);
                if(Params.VerticalAxis.Calculation.QuestionIds.Contains(QuestionId) || Params.HorizontalAxis.Calculation.QuestionIds.Contains(QuestionId))
                {
                    // if so, create the grid square selected from answers.

                    UpdateNineBoxGrid(nineBoxQuestion);
                }
            }
        }

        /// <summary>
        /// The employee set holds answers whose MultiUserId equals the employee's id on this
        /// assignment. The "manager" set holds every other user's answers on the same assignment.
        /// ToList makes new lists, so replacing entries below leaves l_AppraisalAnswers itself
        /// unchanged.
        /// </summary>
        private void UpdateNineBoxGrid(AppraisalQuestions nineBoxQuestion)
        {
            // need to get both employee and manager answers (if rated)
            List<AppraisalAnswers> l_EmployeeUserAnswers = l_AppraisalAnswers.Where(f => f.MultiUserId == aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId).ToList();
            List<AppraisalAnswers> l_ManagerUserAnswers = l_AppraisalAnswers.Where(f => f.MultiUserId != aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId).ToList();
            List<AppraisalAnswers> l_EmployeeUpdatedAnswers = l_UpdatedAppraisalAnswers.Where(f => f.MultiUserId == aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId).ToList();
            List<AppraisalAnswers> l_ManagerUpdatedAnswers = l_UpdatedAppraisalAnswers.Where(f => f.MultiUserId != aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId).ToList();
            
            string s_GridPos = "";

            // need to check these vs the param information - call a method
            NineBoxParams Params = JsonConvert.DeserializeObject<NineBoxParams>(nineBoxQuestion.QuestionParameters);
            // Only one role is evaluated. If neither edit flag is set, s_GridPos stays empty and
            // ChangeNineBoxSelected is still called with an empty position.
            if(b_EmployeeEdit)
			{
                // if employee has updated their answers replace those values in the list of user answers
                if(l_EmployeeUpdatedAnswers.Any())
				{
                    // Union merges the two axes' ids without duplicates, so an id used on both
                    // axes is checked once.
                    List<int> l_CheckQuestionIds = Params.VerticalAxis.Calculation.QuestionIds.Union(Params.HorizontalAxis.Calculation.QuestionIds).ToList();
					foreach(AppraisalAnswers aa in l_EmployeeUpdatedAnswers.Where(a => l_CheckQuestionIds.Contains(a.AppraisalQuestionId)))
					{
						// A pending answer replaces the saved answer for the same question, or is
						// appended if none was saved. The calculation therefore sees the latest
						// unsaved edits.
						if (l_EmployeeUserAnswers.Exists(a => a.AppraisalQuestionId == aa.AppraisalQuestionId))
						{
							int i_CurIndex = l_EmployeeUserAnswers.FindIndex(a => a.AppraisalQuestionId == aa.AppraisalQuestionId);
							l_EmployeeUserAnswers[i_CurIndex] = aa;
						}
						else
						{
							l_EmployeeUserAnswers.Add(aa);
						}
					}
				}
                // The position is built from the merged list, which mixes saved and pending
                // answers.
                s_GridPos = GetNineBoxAutomatedValue(l_EmployeeUserAnswers, Params);
			}
            else if(b_ManagerEdit)
			{
                if(l_ManagerUpdatedAnswers.Any())
				{
                    List<int> l_CheckQuestionIds = Params.VerticalAxis.Calculation.QuestionIds.Union(Params.HorizontalAxis.Calculation.QuestionIds).ToList();
					foreach(AppraisalAnswers aa in l_ManagerUpdatedAnswers.Where(a => l_CheckQuestionIds.Contains(a.AppraisalQuestionId)))
					{
						if (l_ManagerUserAnswers.Exists(a => a.AppraisalQuestionId == aa.AppraisalQuestionId))
						{
							int i_CurIndex = l_ManagerUserAnswers.FindIndex(a => a.AppraisalQuestionId == aa.AppraisalQuestionId);
							l_ManagerUserAnswers[i_CurIndex] = aa;
						}
						else
						{
							l_ManagerUserAnswers.Add(aa);
						}
					}
				}
                // This mirrors the employee branch, using the non-employee answers.
                s_GridPos = GetNineBoxAutomatedValue(l_ManagerUserAnswers, Params);
			}
            ChangeNineBoxSelected(s_GridPos, nineBoxQuestion.AppraisalQuestionId);
		}

        /// <summary>
        /// Builds the position as "column_row". Horizontal "left", "middle" and "right" give
        /// columns 1, 2 and 3, and vertical "top", "middle" and "bottom" give rows 3, 2 and 1,
        /// compared case-insensitively. For example, horizontal "Right" with vertical "Top" gives
        /// "3_3". An empty answer list returns "".
        /// </summary>
        private string GetNineBoxAutomatedValue(List<AppraisalAnswers> l_UserAnswers, NineBoxParams Params)
		{
            string s_GridPos = "";
            // get sum from l_UserAnswers by id
            List<int> VerticalIds = Params.VerticalAxis.Calculation.QuestionIds;
            List<int> HorizontalIds = Params.HorizontalAxis.Calculation.QuestionIds;

			if (l_UserAnswers.Any())
			{
				// Each axis only sees answers to its own question ids, so an id listed on both
				// axes counts on both.
				List<AppraisalAnswers> l_VerticalAnswers = l_UserAnswers.Where(f => VerticalIds.Contains(f.AppraisalQuestionId)).ToList();
				string s_VerticalPos = GetAxisValue(Params.VerticalAxis.Calculation.Type, l_VerticalAnswers, Params.VerticalAxis.Cells);

				List<AppraisalAnswers> l_HorizontalAnswers = l_UserAnswers.Where(f => HorizontalIds.Contains(f.AppraisalQuestionId)).ToList();
				string s_HorizontalPos = GetAxisValue(Params.HorizontalAxis.Calculation.Type, l_HorizontalAnswers, Params.HorizontalAxis.Cells);

				// An unmatched horizontal value adds no column prefix, so the result would be the
				// row digit alone, for example "2".
				switch (s_HorizontalPos.ToLower())
				{
					case "left":
						s_GridPos = "1_";
						break;
					case "middle":
						s_GridPos = "2_";
						break;
					case "right":
						s_GridPos = "3_";
						break;
					default:
						break;
				}

				switch (s_VerticalPos.ToLower())
                {
                    case "top":
                        s_GridPos += "3";
                        break;
                    case "middle":
                        s_GridPos += "2";
                        break;
                    case "bottom":
                        s_GridPos += "1";
                        break;
                    default:
                        break;
                }
            }
            return s_GridPos;
		}

        /// <summary>
        /// Reduces an axis's answers to one number and returns the Position of the cell that number
        /// falls in. If CalcType is neither "Sum" nor "Average", the number stays 0 and is still
        /// matched against the cells.
        /// </summary>
        private string GetAxisValue(string CalcType, List<AppraisalAnswers> l_UserAnswers, List<Cells> cells)
        {
            string val = "";
            double dSum = 0;
            // get sum for this axis
            if (CalcType == "Sum")
            {
                // Null answers are skipped, and a value that fails to parse as an integer adds 0,
                // so "abc" counts as 0.
                foreach (AppraisalAnswers aaSum in l_UserAnswers.Where(w => w.AnswerValue != null))
                {
                    int i = 0;
                    Int32.TryParse(aaSum.AnswerValue, out i);
                    dSum = dSum + i;
                }
            }
            else if (CalcType == "Average") // do same as sum, then find average, rounded
            {
                int sum = 0;
                foreach (AppraisalAnswers aaSum in l_UserAnswers.Where(w => w.AnswerValue != null))
                {
                    int i = 0;
                    Int32.TryParse(aaSum.AnswerValue, out i);
                    sum = sum + i;
                }
                // The divisor counts every answer, including null ones that were skipped in the
                // sum. Halves round away from zero, so answers 3 and 4 give 3.5 and then 4. An
                // empty list gives 0/0, which is NaN; NaN matches no cell, so "" is returned.
                dSum = Math.Round((double)sum / l_UserAnswers.Count, 0, MidpointRounding.AwayFromZero);
            }

            // Cells are tried in order. A Rating is either an inclusive "low-high" range or a
            // single integer, and int.Parse throws on any non-numeric bound.
            foreach (Cells crtCells in cells)
            {
                string s_Rating = crtCells.Rating;
                if (s_Rating.Contains("-"))
                {
                    string[] s_RatingEntries = s_Rating.Split('-');
                    // For example, a Rating of "3-5" matches sums 3, 4 and 5.
                    if (dSum >= int.Parse(s_RatingEntries[0]) && dSum <= int.Parse(s_RatingEntries[1]))
                    {
                        val = crtCells.Position;
                        break;
                    }
                    else
                    {
                        // The first cell also takes values below its lower bound, and the last
                        // cell takes values above its upper bound. With cells "1-2", "3" and
                        // "4-5", a sum of 0 maps to the first cell and 7 to the last. A value
                        // falling in a gap between middle cells, such as 3 with cells "1-2" and
                        // "4-5", matches nothing and returns "".
                        if(crtCells == cells.First() && dSum < int.Parse(s_RatingEntries[0]))
						{
                            val = crtCells.Position;
                            break;
						}
                        else if (crtCells == cells.Last() && dSum > int.Parse(s_RatingEntries[1]))
						{
                            val = crtCells.Position;
                            break;
						}
                    }
                }
                else
                {
                    // The single-value form is exact equality, so an Average that rounds to 3
                    // matches a Rating of "3".
                    if (dSum == int.Parse(s_Rating))
                    {
                        val = crtCells.Position;
                        break;
                    }
					else if (crtCells == cells.First() && dSum < int.Parse(s_Rating))
					{
						val = crtCells.Position;
						break;
					}
                    else if (crtCells == cells.Last() && dSum > int.Parse(s_Rating))
					{
						val = crtCells.Position;
						break;
					}
                }
            }
            return val;
        }

        /// <summary>
        /// Walks the page tree by ClassId to reach the grid squares. The path is a Grid whose
        /// ClassId is the question id inside sl_AppraisalQuestions, then a StackLayout with the
        /// same ClassId, then a Grid "NineBoxGridCtn", then a Grid "NineBoxGrid". Each square is a
        /// Grid whose ClassId is compared with s_Pos. It also reads the manager override, which
        /// UpdateNineBoxAnswer stores alongside the position.
        /// </summary>
        private void ChangeNineBoxSelected(string s_Pos, int QuestionId, bool UserTap = false, bool b_UpdateAnswer = true)
        {
            // this will only be changed if user taps elsewhere on the grid, but the automated answer doesn't contain the read only Id
            if(UserTap && l_NineBoxReadOnly.Contains(QuestionId))
			{
                // Taps on read-only grids are ignored, but automated recalculation passes UserTap
                // as false and still goes through.
                return;
			}
			Grid gridNineBoxQuestion = sl_AppraisalQuestions.Children.FirstOrDefault(f => f is Grid && f.ClassId == QuestionId.ToString()) as Grid;
            StackLayout grdNineBox = null;
            View gridNineBox = null;
            if (gridNineBoxQuestion != null)
            {
                grdNineBox = gridNineBoxQuestion.Children.FirstOrDefault(f => f is StackLayout && f.ClassId == QuestionId.ToString()) as StackLayout;
            }
            if (grdNineBox != null)
            {
                gridNineBox = grdNineBox.Children.FirstOrDefault(f => f is Grid && f.ClassId == "NineBoxGridCtn");
            }
            string s_ManagerOverride = "0";
            if (gridNineBox != null)
            {
                Grid grdNine = (gridNineBox as Grid).Children.FirstOrDefault(f => f is Grid && f.ClassId == "NineBoxGrid") as Grid;

                // if a manager override is selected, dont change background
                bool b_BackgroundColour = false;
				if (grdNineBox.Children.Any(t => t is Grid && t.ClassId == "NineBoxManagerOverride"))
				{
                    PickerExtended p_PC = (grdNineBox.Children.FirstOrDefault(t => t is Grid && t.ClassId == "NineBoxManagerOverride") as Grid).Children.FirstOrDefault(t => t is PickerExtended) as PickerExtended;
                    // Index 0 is treated as "no override", leaving "0".
                    if (p_PC.SelectedIndex > 0)
                    {
                        s_ManagerOverride = p_PC.Items[p_PC.SelectedIndex].ToString();
                    }
				}
                // While the manager edits with a real override chosen (neither "0" nor "select
                // manually"), no square is highlighted; the override replaces the grid choice.
                b_BackgroundColour = b_ManagerEdit && s_ManagerOverride != "0" && s_ManagerOverride.ToLower() != "select manually";


                foreach(View v_Element in grdNine.Children)
				{
					if (v_Element is Grid)
					{
                        Grid grdSquare = v_Element as Grid;
                        // Only the square whose ClassId equals s_Pos is marked, so an empty or
                        // unknown position clears every square.
                        bool b_Selected = b_BackgroundColour ? false : grdSquare.ClassId == s_Pos;
						foreach (View v_Square in grdSquare.Children)
						{
							if (v_Square is BoxView)
							{
								BoxView boxSquare = v_Square as BoxView;
								// Each square has a "Main" fill and a "Border" box; both are
								// recoloured so the selection shows as a shaded square with a dark
								// edge.
								if (boxSquare.ClassId == "Main")
								{
                                    boxSquare.BackgroundColor = b_Selected ? Color.FromHex("EAEAEF") : Color.FromHex("F5F5F5");
								}
                                else if(boxSquare.ClassId == "Border")
								{
                                    boxSquare.BackgroundColor = b_Selected ? Color.FromHex("3F3D56") : Color.FromHex("F5F5F5");
								}
							}
						}
					}
				}
			}
			else
			{
                // if grdNineBox is null take the manager override from the stored answer
                AppraisalAnswers aa = l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.ManagerMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
                if (aa ==  null)
				{
                    aa = l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.ManagerMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
				}
                if(aa != null)
				{
                    // This branch also runs when the container was found but its inner grid was
                    // not. A pending manager answer is preferred over the saved one. A value with
                    // three "|" parts has the layout "override | position | title", so the first
                    // part is the override.
                    string[] Values = aa.AnswerValue.Split('|');
                    if(Values.Length == 3)
					{
                        s_ManagerOverride = Values[0];
                    }				
				}
			}
            // Passing b_UpdateAnswer as false lets a caller refresh the highlight without writing
            // an answer.
            if(b_UpdateAnswer)
			{
                UpdateNineBoxAnswer(QuestionId, s_Pos, s_ManagerOverride);
			}
		}
        /// <summary>
        /// Writes the chosen position into the pending answers for the editing role. The position
        /// must match a GridSettings entry, or nothing is written. The stored value is "position |
        /// title", or "override | position | title" when a manager override applies. Existing
        /// answers are looked up in the pending list first and then in the saved list, and a new
        /// answer with id 0 is built when neither has one.
        /// </summary>
        private void UpdateNineBoxAnswer(int QuestionId, string s_Pos, string s_ManagerOverride = "0")
        {
            AppraisalQuestions quest = l_AppraisalQuestions.FirstOrDefault(q => q.QuestionType == "9 Box Grid" && q.AppraisalQuestionId == QuestionId);
            if (quest != null)
            {
                NineBoxParams Params = JsonConvert.DeserializeObject<NineBoxParams>(quest.QuestionParameters);
                GridSettings GridSetting = Params.GridSettings.FirstOrDefault(f => f.Position == s_Pos);
                if(GridSetting != null)
				{
                    // For example, position "3_3" with title T is stored as "3_3 | T".
                    string s_Value = s_Pos + " | " + GridSetting.Title;

                    // this should update the one in the list created for this question
                    if (b_EmployeeEdit)
                    {
                        AppraisalAnswers aa = l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
                        if (aa == null)
                        {
                            aa = l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.EmployeeMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
                        }
                        if (aa == null)
                        {
                            aa = new AppraisalAnswers()
                            {
                                AppraisalAnswerId = 0,
                                AppraisalAssignId = aav_Assign.AppraisalAssignId,
                                AppraisalQuestionId = QuestionId,
                                MultiUserId = aav_Assign.EmployeeMultiUserId,
                                Comments = "",
                                AnswerOveridden = 0
                            };
                        }
                        aa.AnswerValue = s_Value;
                        // The found or new answer object is edited in place and then handed to
                        // AddToUpdateAppraisalAnswersList.
                        AddToUpdateAppraisalAnswersList(aa);
                    }
                    else if (b_ManagerEdit)
					{
                        AppraisalAnswers aa = l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.ManagerMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
                        if (aa == null)
						{
                            aa = l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == QuestionId && f.MultiUserId == aav_Assign.ManagerMultiUserId && f.AppraisalAssignId == aav_Assign.AppraisalAssignId);
                        }
                        // With an override, the manager's value gains a leading override part,
                        // giving three parts in all.
                        if(s_ManagerOverride != "0")
						{
                            if(aa != null)
							{
                                string[] Values = aa.AnswerValue.Split('|');
                                if (Values.Length == 3)
                                {
                                    // A stored value with two or three parts is rebuilt from the
                                    // current position and title, with the override in front.
                                    aa.AnswerValue = s_ManagerOverride + " | " + s_Value;
                                }
                                else if (Values.Length == 2)
                                {
                                    aa.AnswerValue = s_ManagerOverride + " | " + s_Value;
                                }
                                else // no manager answer changed to position 2_2
                                {
                                    // A stored value without any "|" gets position "2_2" and its
                                    // title instead of s_Pos. GridSettings must contain "2_2", or
                                    // .Title throws.
                                    string titleAdd = Params.GridSettings.FirstOrDefault(c => c.Position == "2_2").Title;
                                    aa.AnswerValue = s_ManagerOverride + " | 2_2 | " + titleAdd;
                                }
                            }
                            else
							{
                                aa = new AppraisalAnswers()
                                {
                                    AppraisalAnswerId = 0,
                                    AppraisalAssignId = aav_Assign.AppraisalAssignId,
                                    AppraisalQuestionId = QuestionId,
                                    MultiUserId = aav_Assign.ManagerMultiUserId,
                                    Comments = "",
                                    AnswerOveridden = 0
                                };

                                // no manager answer so use position 2_2 and the manager override
                                string titleAdd = Params.GridSettings.FirstOrDefault(c => c.Position == "2_2").Title;
                                // A brand-new manager answer under an override also uses "2_2",
                                // not the tapped or calculated position.
                                aa.AnswerValue = s_ManagerOverride + " | 2_2 | " + titleAdd;
                            }
                            AddToUpdateAppraisalAnswersList(aa);
                        }
                        else
						{
                            if (aa == null)
                            {
                                aa = new AppraisalAnswers()
                                {
                                    AppraisalAnswerId = 0,
                                    AppraisalAssignId = aav_Assign.AppraisalAssignId,
                                    AppraisalQuestionId = QuestionId,
                                    MultiUserId = aav_Assign.ManagerMultiUserId,
                                    Comments = "",
                                    AnswerOveridden = 0
                                };
                            }
                            // Without an override, the manager's value is the plain two-part
                            // "position | title", the same form the employee gets.
                            aa.AnswerValue = s_Value;
                            AddToUpdateAppraisalAnswersList(aa);
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Maps ratings 1 to 5 to fixed text; any other value returns "".
		/// </summary>
		private string GetSpiritAppraisalStarDescription(int Value)
		{
			string s_Desc = "";
			switch(Value)
			{
				case 1:
					s_Desc = "Does not meet expectations";
					break;
				case 2:
					s_Desc = "Partially meets expectations";
					break;
				case 3:
					s_Desc = "Meets all expectations";
					break;
				case 4:
					s_Desc = "Exceeds all expectations";
					break;
				case 5:
					s_Desc = "Significantly exceeds expectations";
					break;
			}
			return s_Desc;
		}
		/// <summary>
		/// Only 3- and 5-star scales have text; any other count returns "". On a 3-star scale, an
		/// assignment title starting with "Colleague PCR" (an ordinal, case-sensitive test) selects
		/// the colleague wording, which also receives the title.
		/// </summary>
		private string GetPriteDexAppraisalStarDescription(int AnswerValue, int NoOfStars)
		{
            if(NoOfStars == 3)
			{
				if (aav_Assign.Title.StartsWith("Colleague PCR", StringComparison.Ordinal))
				{
					return GetPriteDexColleague3HeartDesc(aav_Assign.Title, AnswerValue);
				}
				else
				{
					return GetPriteDex3HeartDesc(AnswerValue);
				}
			}
			else if(NoOfStars == 5)
			{
				return GetPriteDex5HeartDesc(AnswerValue);
			}
			return "";
		}
        /// <summary>
        /// Maps 1 to 3 on the 3-heart scale to text; any other value returns "".
        /// </summary>
        private string GetPriteDex3HeartDesc(int Value)
        {
            string s_Desc = "";
            switch (Value)
            {
                case 1:
                    s_Desc = "Not Met";
                    break;
                case 2:
                    s_Desc = "Met";
                    break;
                case 3:
                    s_Desc = "Exceeded";
                    break;
            }
            return s_Desc;
        }
	}
}
