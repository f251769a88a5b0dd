/*
 * Shows one coffee chat by fetching it from the API and rebuilding a column of labels from the
 * result. Refresh runs every time the page appears. It is public so the Attachments page, which
 * receives this page through the toolbar item, can ask for a redraw after an upload.
 */
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Pages
{
    /// <summary>
    /// One coffee chat's details (/v1/coffeechat/{id}) with a way to its attachments.
    /// </summary>
    public class CoffeeChatDetail : CorePage
    {
        readonly DataManager DataManager;
        readonly long l_ChatId;
        readonly StackLayout sl_Details = new StackLayout { Padding = 20, Spacing = 10 };

        public CoffeeChatDetail(DataManager dataManager, long chatId)
        {
            DataManager = dataManager;
            l_ChatId = chatId;
            Title = "Coffee Chat";
            BackgroundColor = dataManager.Options.PageBackground;
            // Passing this page to Attachments lets it refresh these details after an upload.
            ToolbarItems.Add(new ToolbarItem("Attachments", null, () => Navigation.PushAsync(new Attachments(DataManager, l_ChatId, this))));
            Content = new ScrollView { Content = sl_Details };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Refresh();
        }

        /// <summary>
        /// Reloads and redraws the chat.
        /// </summary>
        public async void Refresh()
        {
            var (success, chat) = await DataManager.api.CallApiAsync<CoffeeChat>($"/v1/coffeechat/{l_ChatId}");
            // A failed call or a null body shows the fault message and leaves the labels from the
            // last successful load in place.
            if (!success || chat == null)
            {
                DataManager.APIFaultMessage("CoffeeChat");
                return;
            }

            // Clearing first stops repeated refreshes from stacking copies of the labels.
            sl_Details.Children.Clear();
            sl_Details.Children.Add(new Label { Text = chat.Topic, FontSize = DataManager.Options.LargeTextSize, TextColor = DataManager.Options.DarkText });
            // The full date is written only once, from StartTime; EndTime contributes just its
            // hour and minute.
            sl_Details.Children.Add(new Label { Text = $"{chat.StartTime:dddd dd MMMM yyyy HH:mm} - {chat.EndTime:HH:mm}", TextColor = DataManager.Options.DarkText });
            sl_Details.Children.Add(new Label { Text = chat.Location, TextColor = DataManager.Options.DarkText });
            // Each recipient appears as first name and surname, and the recipients are separated
            // by commas.
            sl_Details.Children.Add(new Label { Text = string.Join(", ", chat.Recipients.Select(r => r.Firstname + " " + r.Surname)), TextColor = DataManager.Options.DarkText });
            sl_Details.Children.Add(new Label { Text = chat.Note, TextColor = DataManager.Options.DarkText });
            // With no requester, the null-conditional reads give null, so the line reads
            // "Requested by" followed by blanks.
            sl_Details.Children.Add(new Label { Text = $"Requested by {chat.Requester?.Firstname} {chat.Requester?.Surname}", TextColor = DataManager.Options.DarkText });
            // The status enum is shown by its member name.
            sl_Details.Children.Add(new Label { Text = $"Status: {chat.Status}", TextColor = DataManager.Options.DarkText });
        }
    }
}
