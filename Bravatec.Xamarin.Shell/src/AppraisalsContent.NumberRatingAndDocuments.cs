/*
 * Builds rows of numbered rating buttons for appraisal questions and handles the manager's taps on
 * them. A tap records the manager's answer and recalculates the average, sum, talent-rating and
 * nine-box values that depend on that question. The same partial class also handles the completion
 * switch, deleting and uploading assignment documents, and formatting dates. All of these read and
 * change shared page state: the answer lists, the assignment record `aav_Assign` and the document
 * list `l_AssignDocuments`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.CustomViews;
using Bravatec.Xamarin.Forms.Menu;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;

namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : MenuContainerPage
    {
        /// <summary>
        /// Each rating string holds fields separated by "::::". Field 0 is the button count, field
        /// 1 a colour name, and fields 2 to 4 the descriptions for buttons 3, 2 and 1. For example,
        /// "3::::Green::::Great::::OK::::Poor" gives green buttons 3, 2 and 1 with the texts "3 -
        /// Great", "2 - OK" and "1 - Poor".
        /// </summary>
        private void NummberRating(StackLayout sl, AppraisalQuestions aq, int colWidth)
        {
            StackLayout rowNoDesc = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            string NumberBg;
            string NumberDescription = "";
            List<string> ratingStrings = aq.AppraisalQuestionRatings.Select(f => f.Rating).ToList();
            foreach (string rating in ratingStrings)
            {
                // RemoveEmptyEntries drops empty fields, so an empty field moves every later field
                // down one index.
                string[] _ratingParameters = rating.Split(new string[] { "::::" }, StringSplitOptions.RemoveEmptyEntries);

                // The match is case-sensitive, and any colour text without "Red" or "Yellow" falls
                // through to green.
                if (_ratingParameters[1].Contains("Red"))
                {
                    NumberBg = "#e23d3d";
                }
                else if (_ratingParameters[1].Contains("Yellow"))
                {
                    NumberBg = "#f9d66a";
                }
                else
                {
                    NumberBg = "#4cb95d";
                }
                // `num` counts up while the button number counts down, so the buttons are added
                // highest first; a count of 5 adds 5, 4, 3, 2, 1.
                for (int num = 1; num <= Convert.ToInt32(_ratingParameters[0]); num++)
                {
                    // When the button number is above 3, no branch matches and NumberDescription
                    // keeps the text from the previous pass.
                    int btnNum = (Convert.ToInt32(_ratingParameters[0]) - num) + 1;
                    if (btnNum == 1)
                        NumberDescription = "1 - " + _ratingParameters[4];
                    else if (btnNum == 2)
                        NumberDescription = "2 - " + _ratingParameters[3];
                    else if (btnNum == 3)
                        NumberDescription = "3 - " + _ratingParameters[2];
                    AddNumberButton(rowNoDesc, (Convert.ToInt32(_ratingParameters[0]) - num) + 1, NumberBg, NumberDescription, aq);
                }
            }

            // The label starts empty. The click handler fills it by looking for the first Label
            // among the children of `sl`.
            Label lbl_Desc = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                 FontSize = 16,
                TextColor = Color.Black,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The row is added before the label; the handler reaches the label through the row's
            // parent.
            sl.Children.Add(rowNoDesc);
            sl.Children.Add(lbl_Desc);
        }

        /// <summary>
        /// ClassId stores "questionId_number", which the handler compares and later parses for the
        /// answer value. AutomationId holds the colour hex. The handler does nothing unless
        /// `b_ManagerEdit` is true.
        /// </summary>
        private void AddNumberButton(StackLayout rowNoDesc, int number, string NumberBg, string NumberDescription, AppraisalQuestions aq)
        {
            Button btn_ManNum = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "" + (number) + "",
                ClassId = aq.AppraisalQuestionId + "_" + (number),
                AutomationId = NumberBg,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
            };           
            // The lambda captures this button's colour, its description and its question, so each
            // button remembers its own values.
            btn_ManNum.Clicked += (sender, e) =>
           {
               if (this.b_ManagerEdit)
               {
                   StackLayout sl = (StackLayout)btn_ManNum.Parent;
                   // The cast assumes every child of the row is a Button; NummberRating adds only
                   // buttons to it.
                   foreach (Button sub in sl.Children)
                   {
                       var qid = sub.ClassId.Substring(sub.ClassId.IndexOf("_", StringComparison.InvariantCulture) + 1);
                       // Only the tapped button gets its rating colour; every other button in the
                       // row turns grey, so one choice shows as selected.
                       if (sub.ClassId == btn_ManNum.ClassId)
                       {
                           sub.BackgroundColor = Color.FromHex(NumberBg);
                       }
                       else
                       {
                           sub.BackgroundColor = Color.FromHex("#C0C0C0");
                       }
                   }                  
                   ((Label)((StackLayout)((StackLayout)btn_ManNum.Parent).Parent).Children.First(f => f is Label)).Text = NumberDescription; 

                   // `aa_Manager` is a field, so this lookup runs only while it is still null. It
                   // searches the pending updates first, then the loaded answers, and as a last
                   // resort creates a new record with id 0.
                   if (aa_Manager == null)
                   {
                       aa_Manager = this.l_UpdatedAppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == this.aav_Assign.ManagerAnswerMuid);
                       if (aa_Manager == null)
                       {
                           aa_Manager = this.l_AppraisalAnswers.Find(c => c.AppraisalQuestionId == aq.AppraisalQuestionId && c.MultiUserId == this.aav_Assign.ManagerAnswerMuid);
                       }
                       if (aa_Manager == null)
                       {
                           aa_Manager = new AppraisalAnswers
                           {
                               AppraisalAnswerId = 0,
                               AppraisalAssignId = this.aav_Assign.AppraisalAssignId,
                               AppraisalQuestionId = aq.AppraisalQuestionId,
                               MultiUserId = this.aav_Assign.ManagerAnswerMuid,
                               Comments = "",
                               AnswerOveridden = 0
                           };
                       }
                   }                                                          
                    // The answer value is the text after the first underscore, so ClassId "42_3"
                    // stores "3".
                    aa_Manager.AnswerValue = btn_ManNum.ClassId.Substring(btn_ManNum.ClassId.IndexOf("_",StringComparison.InvariantCulture) + 1);
                   this.AddToUpdateAppraisalAnswersList(aa_Manager);

                   // This recalculates the manager-targeted NumberRatingAverage questions in the
                   // same section whose parameters contain this question's id.
                   foreach (var aq_Avg in this.l_AppraisalQuestions.Where(c => c.QuestionType.Contains("NumberRatingAverage") && c.QuestionParameters.Contains(aq.AppraisalQuestionId.ToString()) && c.Target.Contains("Manager") && c.AppraisalSectionId == aq.AppraisalSectionId))
                   {
                       AppraisalAnswers aa_AvgEmployee = null;
                       AppraisalAnswers aa_AvgManager = null;
                       // The employee answer is looked up only while the employee can edit;
                       // otherwise null goes to UpdateNumberRatingAverage.
                       if (this.b_EmployeeEdit)
                       {
                           aa_AvgEmployee = this.l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == this.aav_Assign.EmployeeMultiUserId);
                           if (aa_AvgEmployee == null)
                           {
                               aa_AvgEmployee = this.l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == this.aav_Assign.EmployeeMultiUserId);
                           }
                       }
                       // The same two-step lookup as above: pending updates first, then loaded
                       // answers.
                       if (this.b_ManagerEdit)
                       {
                           aa_AvgManager = this.l_UpdatedAppraisalAnswers.Find(f => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == this.aav_Assign.ManagerAnswerMuid);
                           if (aa_AvgManager == null)
                           {
                               aa_AvgManager = this.l_AppraisalAnswers.Find(f => f.AppraisalQuestionId == aq_Avg.AppraisalQuestionId && f.MultiUserId == this.aav_Assign.ManagerAnswerMuid);
                           }
                       }
                       this.UpdateNumberRatingAverage(aq_Avg, aa_AvgEmployee, aa_AvgManager);
                   }

                   // Unlike the loop above, these generic average and sum types are not limited to
                   // the same section. ToList takes a snapshot before the updates run.
                   foreach (var aq_Avg in this.l_AppraisalQuestions.Where(f => new string[]{
                        "SliderRatingAverage",
                        "GenericAverage",
                        "GenericAverageNoComments",
                        "GenericSum",
                        "GenericSumNoComments" }.Contains(f.QuestionType) && f.QuestionParameters.Contains(aq.AppraisalQuestionId.ToString()) && f.Target.Contains("Manager")).ToList())
                   {
                       this.UpdateGenericSumAndAverage(aq_Avg);
                   }

                   // These run after the averages and sums so they can use the freshly updated
                   // answers.
                   this.CheckTalentRatingParamsAndUpdate();
                   this.CheckNineBoxGrid(aq.AppraisalQuestionId);

               }
           };
           
            // Buttons go into the row in the order they are created, which sets the order shown on
            // screen.
            rowNoDesc.Children.Add(btn_ManNum);
        }

        /// <summary>
        /// Only turning the switch on does anything. Setting `IsToggled` back to false in the "No"
        /// branch raises this event again with a false value, and that call returns straight away.
        /// </summary>
        private async void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            Switch sw = (Switch)sender;
            if (!e.Value)
                return;
            // The prompt text comes from `sa_Parameters[1]`; cancelling the sheet gives a result
            // other than "Yes" and takes the reset branch.
            string result = await this.DisplayActionSheet(sa_Parameters[1], null, null, new string[] { "Yes", "No" });
            if (result == "Yes")
            {
                //Change answer to yes               
                aa_Employee.AnswerValue = "Yes";
                this.AddToUpdateAppraisalAnswersList(aa_Employee);
                //Save appraisal                
                this.aav_Assign.AppraisalStatus = "Complete";
                // Status and completion date are set before SaveNextAnswer and
                // CallUpdateAppraisalStatus, so both calls see the completed state.
                this.aav_Assign.CompleteDate = DateTime.Now;
                this.SaveNextAnswer(true);
                // Disabling the switch stops a second completion once the appraisal has been
                // submitted.
                sw.IsEnabled = false;
                this.CallUpdateAppraisalStatus(this.aav_Assign.AppraisalStatus, true);
            }
            else
            {
                sw.IsToggled = false;
            }
        }

        /// <summary>
        /// The document is removed from the screen and from `l_AssignDocuments` only after the user
        /// confirms and the API reports success.
        /// </summary>
        private async void DeleteDocument(Documents d)
        {
            try
            {
                if (await DisplayAlert("Delete?", "Are you sure you want to delete this document?", "OK", "Cancel"))
                {
                    var response = await DataManager.api.CallApiAsync<List<IdObj>>(
                        $"/v1/misc/DeactivateDocument?DocumentId={d.DocumentId}", RequestMethod.SECURE);

                    // If Response is null, the null-conditional comparison is false, so that case
                    // counts as a failure.
                    if (response.Result && response.Response?.Count > 0)
                    {
                        // Document rows are Grids whose ClassId is the document id, as this lookup
                        // expects.
                        var del_view = sl.Children.FirstOrDefault(t => t is Grid && t.ClassId == d.DocumentId.ToString()) as Grid;
                        if (del_view != null)
                        {
                            sl.Children.Remove(del_view);
                        }
                        var docToRemove = l_AssignDocuments.Find(t => t.DocumentId == d.DocumentId);
                        if (docToRemove != null)
                        {
                            l_AssignDocuments.Remove(docToRemove);
                        }
                    }
                    else
                    {
                        await DisplayAlert("Error", "Unable to remove. Try again", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the call or from the UI update ends here with a generic fault
                // message for the endpoint.
                DataManager.APIFaultMessage("misc/DeactivateDocument");
            }
        }

        /// <summary>
        /// Display date, but only if their is a date.  If no date, display nothing.
        /// </summary>
        /// <param name="date">Date to display.</param>
        /// <returns>Formatted date.</returns>
        private string FormatCalendarDate(string date)
        {
            if (date == null || date == "")
                return "";

            // Only the text before the first comma is used.
            string[] scDate = date.Split(',');
            // With the setting on, the text is parsed and shown in the current culture's short
            // date pattern; DateTime.Parse throws if the text is not a date. Otherwise the raw
            // text is shown.
            if (DependencyService.Get<ISettingsManager>().Load("ShowSupportCenterDate") == "True")
            {
                return DateTime.Parse(scDate[0]).ToString("d");
            }
            else
            {
                return scDate[0];
            }
        }

        /// <summary>
        /// Uploads the bytes for the current multi-user under the name "FileName.FileExtention". On
        /// success it adds the new document to the page and to `l_AssignDocuments`. It returns
        /// false on any failure, after showing the fault message.
        /// </summary>
        private async Task<bool?> FileUpload(FileUpload fileUpload, StackLayout sl)
        {
            bool success = false;
            try
            {
                //Upload it                 
                var response = await DataManager.api.UploadFile("/v1/misc/uploadfile?muid=" + DataManager.MultiUser.MultiUserId, RequestMethod.POST, fileUpload.BytesToUpload.ToArray(), "file", fileUpload.FileName + "." + fileUpload.FileExtention);
                var responseMessage = response.Response;
                if (response.Result)
                {
                    JsonResponse result = JsonConvert.DeserializeObject<JsonResponse>(responseMessage);
                    // Serializing `data` back to JSON and reading it as a list of IdObj turns the
                    // untyped payload into a typed id list; the first entry is the new document
                    // id.
                    string docid_json = JsonConvert.SerializeObject(result.data);
                    var docid_result = JsonConvert.DeserializeObject<List<IdObj>>(docid_json)?.FirstOrDefault();
                    // This condition guards only the main-thread block, because that block is the
                    // single statement of the if.
                    if (result.result && docid_result != null)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The grid and the list entry are two separate Documents objects with the
                        // same id and name.
                        AddGridToSL(sl, new Documents { DocumentId = docid_result.Id, DocumentName = fileUpload.FileName + "." + fileUpload.FileExtention });
                        l_AssignDocuments.Add(new Documents { DocumentId = docid_result.Id, DocumentName = fileUpload.FileName + "." + fileUpload.FileExtention });
                        // UpdateDocumentsList receives the whole list after the new document has
                        // been added.
                        this.UpdateDocumentsList(l_AssignDocuments);
                    });

                    // The return value follows the server's result flag.
                    success = result.result;                    
                }
                else
                {
                    success = false;
                }


                if (success == false)
                    DataManager.APIFaultMessage("misc/uploadfile");
            }
            catch (Exception ex)
            {
                DataManager.APIFaultMessage("misc/uploadfile");
            }
            return success;
        }
    }
}
