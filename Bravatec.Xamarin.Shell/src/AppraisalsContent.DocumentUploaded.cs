/*
 * Handles the end of a document upload on the appraisal page and the later removal of that
 * document. When an upload finishes, OnDocumentUploaded resets the upload button and spinner. If
 * an id came back, it records a Documents entry in l_AssignDocuments and appends a row to the
 * stack sl. That row's remove icon calls removeDocument with the same id, which asks for
 * confirmation, deactivates the document through the API and, on success, removes both the row and
 * the list entry. The document id, as text in the row's ClassId, is the key that links the row,
 * the list entry and the API call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

using Xamarin.Forms;








namespace Bravatec.Xamarin.Shell
{
    public partial class AppraisalsContent : MenuContainerPage
    {
        /// <summary>
        /// A null docid_result is treated as a failed upload. The upload state is cleared first, so
        /// the button and spinner are reset whether the upload succeeded or not.
        /// </summary>
        private void OnDocumentUploaded(IdObj docid_result, FileUpload fileUpload)
        {
            isUploading = false;
            btn_SenderUploading.Text = "Add Document";
            ai_Loading.IsVisible = false;
            ai_Loading.IsRunning = false;

            if (docid_result != null)
            {
                DisplayAlert("Success", "Upload Complete", "OK");

                // The file name is rebuilt from name and extension, so "report" and "pdf" give
                // "report.pdf". The row's label below shows the same text.
                l_AssignDocuments.Add(new Documents()
                {
                    DocumentId   = docid_result.Id,
                    Active       = 1,
                    AzureUrl     = "",
                    FileName     = fileUpload.FileName + "." + fileUpload.FileExtention,
                    CreateId     = DataManager.MultiUser.MultiUserId,
                    ItemId       = aav_Assign.AppraisalAssignId,
                    DocumentType = "Appraisal"
                });

                // ClassId holds the id as text, so 57 becomes "57". removeDocument finds this row
                // by comparing ClassId with the same ToString of the id, so both sides must format
                // it the same way.
                var document_grid = new Grid
                {
                    ClassId         = docid_result.Id.ToString(),
                    BackgroundColor = Color.Transparent,
                    Margin          = 0
                };

                document_grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });
                document_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                document_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Absolute) });

                document_grid.Children.Add(new Label
                {
                    Text                  = fileUpload.FileName + "." + fileUpload.FileExtention,
                    TextColor             = DataManager.Options.DarkText,
                    FontSize              = DataManager.Options.PrimaryTextSize,
                    FontFamily            = DataManager.Options.TextFamily,
                    Margin                = new Thickness(5, 0),
                    VerticalTextAlignment = TextAlignment.Center
                }, 0, 0);

                var open_box = new BoxView
                {
                    ClassId           = docid_result.Id.ToString(),
                    Color             = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions   = LayoutOptions.FillAndExpand,
                    AutomationId      = "apr_Cont_OpenDocument"
                };

                // Added without a position, so it lands in row 0, column 0, over the label, as a
                // transparent tap target for opening the document.
                document_grid.Children.Add(open_box);

                // The second column is widened from 1 to 40 before the icon is placed in it. The
                // 20-high icon plus its 10 margin on each side then fills the 40-high row.
                document_grid.ColumnDefinitions[1].Width = new GridLength(40, GridUnitType.Absolute);

                var remove_image = new CachedImageExtended
                {
                    Source               = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.CrossGrey.png"),
                    HorizontalOptions    = LayoutOptions.Fill,
                    VerticalOptions      = LayoutOptions.Fill,
                    DownsampleToViewSize = true,
                    HeightRequest        = 20,
                    Margin               = 10,
                    AutomationId         = "apr_Cont_RemoveDocument"
                };

                // The lambda captures this upload's docid_result, so each row's icon removes only
                // its own document.
                remove_image.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => removeDocument(docid_result)) });

                document_grid.Children.Add(remove_image, 1, 0);

                // Spanning columns 0 to 2 in row 0, with End alignment and height 2, this draws a
                // thin separator along the bottom of the whole row.
                document_grid.Children.Add(new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions   = LayoutOptions.End,
                    HeightRequest     = 2,
                    Color             = Color.FromHex("F9F9FC")
                }, 0, 2, 0, 1);

                sl.Children.Add(document_grid);

                // The same tap_PastDocuments recognizer instance is attached to this box. The
                // box's ClassId carries this document's id.
                open_box.GestureRecognizers.Add(tap_PastDocuments);

                return;
            }

            DisplayAlert("Failure", "Please try again", "OK");
        }

        /// <summary>
        /// Runs from the tap Command as async void, so failures are handled by the catch below
        /// rather than by a caller.
        /// </summary>
        private async void removeDocument(IdObj docid_result)
        {
            try
            {
                var action = await DisplayAlert("Delete?", "Are you sure you want to delete this document?", "OK", "Cancel");

                if (!action)
                    return;

                // This is a PUT with no body. Item1 of the returned tuple is the success flag, and
                // Item2 is the list of returned ids.
                var result = await DataManager.api.CallApiAsync<List<IdObj>>($"/v1/misc/DeactivateDocument?DocumentId={docid_result.Id}",
                                                                             RequestMethod.PUT,
                                                                             null,
                                                                             null);

                var success = result.Item1;
                var results = result.Item2;

                // Removal counts as done only when the call succeeded and returned at least one
                // id. The row and the list entry are each removed only if found, so a missing one
                // is skipped.
                if (success && results != null && results.Count > 0)
                {
                    var document_grid = sl.Children.FirstOrDefault(t => (t is Grid) && (t.ClassId == docid_result.Id.ToString())) as Grid;

                    if (document_grid != null)
                    {
                        sl.Children.Remove(document_grid);
                    }

                    var ad = l_AssignDocuments.Find(t => t.DocumentId == docid_result.Id);

                    if (ad != null)
                    {
                        l_AssignDocuments.Remove(ad);
                    }
                }
                else
                {
                    await DisplayAlert("Error", "Unable to remove. Try again", "OK");
                }
            }
            catch (Exception execp)
            {
                // An exception from the alert or the API call reports a fault naming the endpoint
                // and leaves the row and list unchanged.
                DataManager.APIFaultMessage("misc/DeactivateDocument");
            }
        }
    }
}
