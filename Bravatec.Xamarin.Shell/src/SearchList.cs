/*
 * Lets the user pick one person to add to a video meeting from the full user list, leaving out the
 * ids already invited. The users are fetched each time the page appears and kept in l_Users.
 * Filter rebuilds the ListView from l_Users whenever the search text changes. Tapping a row adds
 * that user and pops the page.
 */
using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Lists every user (/v1/misc/Users) with a search box, for inviting someone the meeting's
    /// name search did not find; a tapped user is added to the meeting and the list closes.
    /// </summary>
    public class SearchList : MenuContainerPage
    {
        readonly DataManager DataManager;
        readonly List<int> l_Existing;
        readonly VideoMeeting p_Meeting;
        readonly ListView lv_Users = new ListView();
        readonly SearchBar sb_Search = new SearchBar { Placeholder = "Search" };
        List<MultiUser> l_Users = new List<MultiUser>();

        public SearchList(DataManager dataManager, List<int> existingIds, string searchTerm, VideoMeeting meeting) : base(false)
        {
            DataManager = dataManager;
            l_Existing = existingIds;
            p_Meeting = meeting;
            Title = "Find someone";
            BackgroundColor = dataManager.Options.PageBackground;
            // This is set before the TextChanged handler is attached, so the initial term causes
            // no Filter call here; it is applied once the users arrive.
            sb_Search.Text = searchTerm;
            sb_Search.TextChanged += (sender, e) => Filter();

            lv_Users.ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, "Value");
                return cell;
            });
            lv_Users.ItemTapped += async (sender, e) =>
            {
                // Items are the KeyValuePair rows that Filter builds, holding the id and the full
                // name, which is also why the cell binds to Value.
                var user = (KeyValuePair<int, string>)e.Item;
                p_Meeting.AddRecipient(new Recipient { Id = user.Key, Type = "User", Description = user.Value }, false);
                await Navigation.PopAsync();
            };
            Content = new StackLayout { Children = { sb_Search, lv_Users } };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            var (ok, users) = await DataManager.api.CallApiAsync<List<MultiUser>>("/v1/misc/Users?DescendantsBased=false");
            if (ok)
            {
                l_Users = users.Where(u => !l_Existing.Contains(u.MultiUserId)).ToList();
                Filter();
            }
        }

        void Filter()
        {
            // A null search text becomes the empty string, which every name contains, so the whole
            // list shows. Matching runs on the lowercased "Firstname Surname", so a term such as
            // "n sm" can span both names.
            string term = sb_Search.Text?.ToLower() ?? "";
            lv_Users.ItemsSource = l_Users.Where(u => (u.Firstname + " " + u.Surname).ToLower().Contains(term))
                .OrderBy(u => u.Surname)
                .Select(u => new KeyValuePair<int, string>(u.MultiUserId, u.Firstname + " " + u.Surname))
                .ToList();
        }
    }
}
