/*
 * Shows the user's coffee chats as a list and fetches them again from /v1/coffeechat each time the
 * page appears, so a chat booked through the New toolbar item is listed on return. Rows are
 * Pages.CoffeeChat items bound by property name, and a tap pushes the detail page for the tapped
 * item's Id. On a failed call the fault message is shown and the list keeps whatever it held
 * before.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Pages;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The user's coffee chats (/v1/coffeechat), newest first, each with its time and state; "New"
    /// opens the booking form and a tapped chat opens its details.
    /// </summary>
    public class CoffeeChat : MenuContainerPage
    {
        readonly DataManager DataManager;
        readonly ListView lv_Chats = new ListView { HasUnevenRows = true };
        readonly Label lbl_NoItems = new Label { Text = "No coffee chats yet", IsVisible = false, HorizontalTextAlignment = TextAlignment.Center, Margin = 20 };

        public CoffeeChat(DataManager dataManager) : base(false)
        {
            DataManager = dataManager;
            Title = "Coffee Chats";
            BackgroundColor = dataManager.Options.PageBackground;
            ToolbarItems.Add(new ToolbarItem("New", null, () => Navigation.PushAsync(new CoffeeChatCreate(DataManager))));

            lv_Chats.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Topic");
                // Format {0} shows StartTime as day name, day, month, year and 24-hour time; {1}
                // appends Status after a dash.
                cell.SetBinding(TextCell.DetailProperty, new MultiBinding
                {
                    Bindings = { new Binding("StartTime"), new Binding("Status") },
                    StringFormat = "{0:ddd dd MMM yyyy HH:mm} - {1}"
                });
                return cell;
            });
            lv_Chats.ItemTapped += (sender, e) =>
            {
                // Clearing the selection lets the same row be tapped again after coming back from
                // its details.
                lv_Chats.SelectedItem = null;
                Navigation.PushAsync(new CoffeeChatDetail(DataManager, ((Pages.CoffeeChat)e.Item).Id));
            };
            Content = new StackLayout { Children = { lbl_NoItems, lv_Chats } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var (success, chats) = await DataManager.api.CallApiAsync<List<Pages.CoffeeChat>>("/v1/coffeechat");
            if (!success)
            {
                DataManager.APIFaultMessage("CoffeeChat");
                return;
            }
            // The sorted copy, latest StartTime first, becomes the source; the empty label below
            // is driven by the count of the list as returned.
            lv_Chats.ItemsSource = chats.OrderByDescending(o => o.StartTime).ToList();
            lbl_NoItems.IsVisible = chats.Count == 0;
        }
    }
}
