/*
 * Lists the files stored against one coffee chat and lets the user upload another. The list is
 * fetched each time the page appears. An upload goes through MediaController, which asks the user
 * for a photo or file and posts it as a document tied to the chat. After a successful upload the
 * list reloads and the detail page that opened this one is told to refresh.
 */
using System.Collections.Generic;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Controllers;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Pages
{
    /// <summary>
    /// The files attached to a coffee chat (/v1/coffeechat/{id}/attachments), with an upload
    /// button that stores a document against the chat.
    /// </summary>
    public class Attachments : CorePage
    {
        readonly DataManager DataManager;
        readonly long l_ChatId;
        /// <summary>
        /// The detail page that opened this one; it is refreshed after a successful upload.
        /// </summary>
        readonly CoffeeChatDetail p_Detail;
        readonly ListView lv_Files = new ListView();
        readonly ActivityIndicator ai_Uploading = new ActivityIndicator { IsVisible = false };

        public Attachments(DataManager dataManager, long chatId, CoffeeChatDetail detail)
        {
            DataManager = dataManager;
            l_ChatId = chatId;
            p_Detail = detail;
            Title = "Attachments";
            BackgroundColor = dataManager.Options.PageBackground;
            lv_Files.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "FileName");
                return cell;
            });

            var btn_Upload = new Button { Text = "Upload an attachment", BackgroundColor = dataManager.Options.ButtonBackground, TextColor = dataManager.Options.ButtonText, Margin = 15 };
            btn_Upload.Clicked += Upload;
            Content = new StackLayout { Children = { btn_Upload, ai_Uploading, lv_Files } };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading on every appearance keeps the list current after the user returns from
            // other pages.
            LoadFiles();
        }

        async void LoadFiles()
        {
            var (success, files) = await DataManager.api.CallApiAsync<List<Documents>>($"/v1/coffeechat/{l_ChatId}/attachments");
            // On failure the list keeps whatever it showed before, and no message is shown.
            if (success)
            {
                lv_Files.ItemsSource = files;
            }
        }

        async void Upload(object sender, System.EventArgs e)
        {
            var upload = await MediaController.GetFileUserActionAsync(DataManager, "Photos", "Files");
            if (upload == null)
            {
                // A null result means the user chose nothing, so no upload starts.
                return;
            }

            // The spinner shows while the upload runs and is hidden again once UploadFileDocApi
            // returns, whether or not the upload succeeded.
            ai_Uploading.IsVisible = ai_Uploading.IsRunning = true;
            // The document record ties the file to the chat through ItemId and the CoffeeChat
            // document type, with the current user as both owner and creator.
            var document = await MediaController.UploadFileDocApi(DataManager, upload, "documents", new Documents
            {
                MultiUserId = DataManager.MultiUser.MultiUserId,
                FileName = upload.FileName,
                FileExtension = upload.FileExtention,
                ItemId = (int)l_ChatId,
                DocumentType = "CoffeeChat",
                CreateId = DataManager.MultiUser.MultiUserId
            });
            ai_Uploading.IsVisible = ai_Uploading.IsRunning = false;
            // A null document means the upload failed, in which case neither page reloads.
            if (document != null)
            {
                LoadFiles();
                p_Detail.Refresh();
            }
        }
    }
}
