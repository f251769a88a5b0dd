/*
 * Message page that sets its navigation bar, background and title from the data manager's options,
 * gives that manager a new DataAccess, then shows a DrawMessages control; LoadMessages forwards to
 * it.
 */
using Bravatec.Xamarin.Shell.Controls.Legacy;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public class MessagesPage : MenuContainerPage
    {
        private DrawMessages MessagesControl;

        public MessagesPage(DataManager dataManager, int MessageIdToLoad = 0) : base(false)
        {
            global::Xamarin.Forms.NavigationPage.SetHasBackButton(this, dataManager.Options.ShowNavbarButtons);
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);
            this.BackgroundColor = dataManager.Options.PageBackground;
            // Title comes from the "Inbox" key of PageTitles when the map exists and has it,
            // otherwise defaults to "Inbox".
            Title = dataManager.Options.PageTitles != null && dataManager.Options.PageTitles.Keys.Contains("Inbox") ? dataManager.Options.PageTitles["Inbox"] : "Inbox";
            BackgroundColor = dataManager.Options.PageBackground;
            dataManager.DataAccess = new DataAccess();
            
            // MessageIdToLoad is passed through unchanged, 0 when the caller gives none.
            MessagesControl = new DrawMessages(dataManager, MessageIdToLoad); 
            Content = MessagesControl;

        }

        public void LoadMessages()
        {
            MessagesControl.LoadMessages();
        }
    }
}
