/*
 * Lets the user attach a file, photo or video as evidence for the current authorisation
 * assignment. Each picker path reads the chosen content fully into a byte list, wraps it in a
 * FileUpload and hands it to UploadFileApi. UploadFileApi uploads the document and posts a generic
 * link that ties it to the assignment. It then adds a local copy of that link and an activity
 * entry to the page's lists, so the evidence views and activity feed refresh without a reload.
 * UploadFileApi is async void, so callers return before the upload finishes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Controllers;
using System.Threading.Tasks;
using System.Linq;
using System.IO;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
    {
        private async Task AttachFileAndroid()
        {
            // Each name's extension is the text after its last dot, so "report.final.pdf" gives
            // "pdf" and a name with no dot gives the whole name; the match is case-sensitive, so
            // "PDF" is skipped.
            var existingFiles = ism.GetExternalStorage();
            var existingFileName = new List<string>();
            foreach (var file in existingFiles)
            {
                var extension = file.Substring(file.LastIndexOf(".") + 1);
                switch (extension)
                {
                    case "pdf":
                    case "xls":
                    case "doc":
                    case "png":
                    case "jpg":
                    case "xlsx":
                    case "docx":
                    case "jpeg":
                        // Matching names have the Download folder prefix removed, leaving names
                        // relative to that folder.
                        existingFileName.Add(file.Replace("/storage/emulated/0/Download/", ""));
                        break;
                    default:
                        break;
                }

            }

            // A null result means the user cancelled, and the method then ends without doing
            // anything.
            var fileResult = await global::Xamarin.Essentials.FilePicker.PickAsync(new global::Xamarin.Essentials.PickOptions());
            if (fileResult != null)
            {
                try
                {
                    var stream = await fileResult.OpenReadAsync();
                    List<byte> image_file = new List<byte>();
                    using (var memStream = new MemoryStream())
                    {
                        stream.CopyTo(memStream);
                        image_file = memStream.ToArray().ToList();
                        memStream.Dispose();
                    }

                    // For "scan.v2.pdf" this gives extension "pdf" and item name "scan.v2"; a name
                    // with no dot makes the Substring on the next line throw, and the catch below
                    // handles it.
                    var file_extension = fileResult.FileName.Substring(fileResult.FileName.LastIndexOf(".",StringComparison.Ordinal) + 1);
                    var item_name = fileResult.FileName.Substring(0, fileResult.FileName.LastIndexOf(".", StringComparison.Ordinal));
                    // The whole file goes into one upload, starting at chunk 0.
                    var fUpload = new FileUpload { FileExtention = file_extension, BytesToUpload = image_file, CurrentChunk = 0, FileName = item_name };

                    // Not awaited, because UploadFileApi is async void; overlay and alerts are
                    // handled there.
                    UploadFileApi(fUpload);
                }
                catch (Exception fileError)
                {
                    fileError.ToString();
                }
            }

        }


        async Task AttachPhotos()
        {
            try
            {
                //...Picking the file: User chooses file from library
                var (contentType, MediaImg) = await MediaController.GetPhotoFromUserAction(dataManager);
                // A null file means nothing was picked, so there is nothing to upload.
                if (MediaImg == null)
                {
                    return;
                }

                AttachImageSelection(MediaImg);


            }
            catch (Exception ex)
            {
                _ = ex;

                // Any failure while picking is reported as a photo-library permission problem; the
                // button the user taps is not used.
                await DisplayAlert(
                    HelperMethods.GetTranslationText("Notice", dataManager),
                    $"{HelperMethods.GetTranslationText("This app requires access to your photo library", dataManager)}" +
                        ". " +
                        $"{HelperMethods.GetTranslationText("Please allow this permission in your settings", dataManager)}",
                    "OK",
                    $"{HelperMethods.GetTranslationText("Cancel", dataManager)}"
                    );


            }


        }

        async Task AttachVideos()
        {
            try
            {
                // Videos go through the same selection and upload path as photos.
                var (contentType, MediaImg) = await MediaController.GetVideoFromUserAction(dataManager);
                if (MediaImg == null)
                {
                    return;
                }

                AttachImageSelection(MediaImg);


            }
            catch (Exception ex)
            {
                _ = ex;

                await DisplayAlert(
                HelperMethods.GetTranslationText("Notice", dataManager),
                $"{HelperMethods.GetTranslationText("This app requires access to your camera", dataManager)}" +
                        ". " +
                        $"{HelperMethods.GetTranslationText("Please allow this permission in your settings", dataManager)}",
                "OK",
                 $"{HelperMethods.GetTranslationText("Cancel", dataManager)}"
                );

            }
        }


        /// <summary>
        /// Reads a picked media file into memory and starts its upload; shared by the photo and
        /// video paths.
        /// </summary>
        void AttachImageSelection(Plugin.Media.Abstractions.MediaFile mediaFile)
        {
            if (mediaFile == null)
            {
                return;
            }

            // The list is replaced on each call, so it only ever holds the latest selection.
            fileUploads = new System.Collections.Generic.List<FileUpload>();

            using (var memoryStream = new System.IO.MemoryStream())
            {
                mediaFile.GetStream().CopyTo(memoryStream);


                // The name is always "MobileUpload", so the evidence entry shows
                // "MobileUpload.<extension>".
                var fileItem = new FileUpload
                {
                    FileExtention = mediaFile.Path.FileExtention("jpg"),
                    BytesToUpload = memoryStream.ToArray().ToList(),
                    CurrentChunk = 0,
                    FileName = "MobileUpload"
                };

                // A second copy of the same bytes is kept in the page field, separate from the
                // FileUpload's list.
                l_BytesToUpload = memoryStream.ToArray().ToList();

                fileUploads.Add(fileItem);

                isUploading = false;

                _ = fileItem.BytesToUpload.Any();

                // The bytes are already copied, so the media file can be released before the
                // upload starts.
                mediaFile.Dispose();

                UploadFileApi(fileItem);
            }
        }

        /// <summary>
        /// Uploads the document, links it to the current assignment and updates local lists and the
        /// UI. Because it is async void, exceptions are caught here rather than by callers.
        /// </summary>
        private async void UploadFileApi(FileUpload fileUpload)
        {
            try
            {
                // ItemId is 0 and the type is fixed to "Appraisal"; the link posted next is what
                // ties the document to the assignment.
                var doc = new Documents
                {
                    MultiUserId = dataManager.MultiUser.MultiUserId,
                    FileName = fileUpload.FileName,
                    FileExtension = fileUpload.FileExtention,
                    ItemId = 0,
                    DocumentType = "Appraisal",
                    CreateId = dataManager.MultiUser.MultiUserId

                };
                var docid_result = await MediaController.UploadFileDocApi(dataManager, fileUpload, "documents", doc);
                // A null result counts as a failed upload and takes the else branch.
                if(docid_result != null)
                {

                
                // Convert.ToInt32 throws if the assignment id does not fit in an int, which the
                // outer catch handles. The table and key ids here must match those in the local
                // copy below.
                var gl_doc = new GenericLink
                {
                    Object_Id = System.Convert.ToInt32(currentAuthAssign.AuthorisationAssignId),
                    Object_Generic_Configuration_Table_Id = 76,
                    Generic_Configuration_Key_Id = 454,
                    Link_Id = docid_result.Id,
                    Link_Generic_Configuration_Table_Id = 74,
                    Create_Id = dataManager.MultiUser.MultiUserId

                };
                var gl_upload = await dataManager.api.CallApiAsync<IdObj>("/v1/misc/GenericLink", RequestMethod.POST, gl_doc);


                // This is a separate local copy of the posted link. It adds the date, tag,
                // display name and assignment id that the evidence lists show and match, so
                // those lists update without a reload.
                var up_gl = new GenericLink
                {
                    Object_Id = System.Convert.ToInt32(currentAuthAssign.AuthorisationAssignId),
                    Authorisation_Assign_Id = System.Convert.ToInt32(currentAuthAssign.AuthorisationAssignId),
                    Object_Generic_Configuration_Table_Id = 76,
                    Generic_Configuration_Key_Id = 454,
                    Link_Id = docid_result.Id,
                    Link_Generic_Configuration_Table_Id = 74,
                    Create_Id = dataManager.MultiUser.MultiUserId,
                    Create_Date = DateTime.Now,
                    Link_Additional = "EvidenceUpload",
                    Link_Description = fileUpload.FileName + "." + fileUpload.FileExtention
                };

                    // Both flags may be set, in which case the same link object is added to both
                    // lists.
                    if (b_EmployeeView)
                    {
                        ParentPage.l_UserAuthEvidence.Add(up_gl);
                    }
                    if (b_ManagerView)
                    {
                        ParentPage.l_StaffAuthEvidence.Add(up_gl);
                    }

                    // EntryInitials takes the first character of each name, so an empty first name
                    // or surname throws here after the evidence lists have already been updated.
                    l_AuthActivities.Add(new AuthActivity()
                    {
                        EntryDate = DateTime.Now,
                        Type = EntryType.Evidence,
                        EntryContent = fileUpload.FileName + "." + fileUpload.FileExtention,
                        BGColour = global::Xamarin.Forms.Color.FromHex("FAFAFB"),
                        HeaderColour = dataManager.Options.DarkText,
                        EntryHeading = MultiUser.Firstname + " " + MultiUser.Surname + " uploaded evidence",
                        EntryInitials = string.Format("{0}{1}", MultiUser.Firstname[0], MultiUser.Surname[0]),
                        EntryId = docid_result.Id,
                        Create_Id = dataManager.MultiUser.MultiUserId
                    });

                    // The page, the alert and the redraw are touched on the main thread, because
                    // the await above may resume off it. Exceptions inside this lambda are not
                    // caught by the surrounding try.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        OverlayController.HideOverlay();
                       await Application.Current.MainPage.DisplayAlert("Success", "Evidence has been uploaded", "OK");
                       
                       
                        isUploading = false;
                       

                        // Redraws after the new activity entry is added, then marks the evidence
                        // requirement as met.
                        DrawActivity();
                        b_EvidenceStillNeeded = false;

                    });

                }
                else
                {
                    // The overlay is hidden on failure too, so the page is not left blocked.
                    OverlayController.HideOverlay();
                    await Application.Current.MainPage.DisplayAlert("Failed", "Error when uploading please try again. File might be too large", "OK");
                }
            }
            catch(Exception ex)
            {
                ex.ToString();
                // Hiding the overlay here keeps the UI usable after an exception; no message is
                // shown.
                OverlayController.HideOverlay();

            }
        }



        /// <summary>
        /// Hides the comment-saving indicator, then redraws the activity feed.
        /// </summary>
        void HideCommentSavingIndicator()
        {
           ai_CommentSaving.IsVisible = false;
                    DrawActivity();
        }
    }
}
