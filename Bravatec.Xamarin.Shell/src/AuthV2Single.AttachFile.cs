/*
 * Starts the upload of one attachment. It stores the given upload and its byte count in page
 * fields, shows the overlay if it is hidden, then passes the upload to UploadFileApi. A null
 * upload returns at once, and any exception is caught and dropped.
 */
using System;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single: MenuContainerPage
    {
        private async Task AttachFile(FileUpload fileUpload)
        {
            try
            {
                string clickedFile = "";

                if (fileUpload != null)
                {
                    _currentFileUpload = fileUpload;
                    l_BytesToUpload = _currentFileUpload.BytesToUpload;
                }
                else
                {
                    return;
                }

                // The visibility check keeps an overlay that is already showing from having its
                // text replaced.
                if (OverlayController != null && OverlayController.IsOverlayVisible() == false)
                {
                    OverlayController.ChangeOverlayText("Inserting Attachment");
                    OverlayController.ShowOverlay();
                }

                clickedFile = $"{fileUpload.FileName.Replace(' ', '_')}.{fileUpload.FileExtention}";

                UploadFileApi(fileUpload);

            }
            catch (Exception)
            {
            }
        }
    }
}
