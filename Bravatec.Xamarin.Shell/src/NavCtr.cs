using System;
using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The signed-in container that login and Landing push modally: a NavigationPage whose root is
    /// the menu built from the options' MenuData. Once pushed it leaves the modal stack and becomes
    /// the application's MainPage, as the brands' NavContainer pages do, because the Shell navigates
    /// through Application.Current.MainPage and expects the menu there (BaseMenuData.NavigatePage).
    /// </summary>
    public class NavCtr : NavigationPage
    {
        public Bravatec.Xamarin.Forms.Menu.Menu m_Menu;

        public NavCtr(DataManager dataManager)
            : base(new Bravatec.Xamarin.Forms.Menu.Menu(dataManager.Options.MenuData, dataManager))
        {
            m_Menu = (Bravatec.Xamarin.Forms.Menu.Menu)RootPage;
            BarBackgroundColor = dataManager.Options.NavBarBackground;
            BarTextColor = dataManager.Options.NavBarText;
            dataManager.NavCtr = this;
            Application.Current.ModalPushed += OnModalPushed;

            Popped += (sender, e) =>
            {
                if (e.Page is VideoPlayer player)
                {
                    player.Dispose();
                }

                if (e.Page is CourseViewer)
                {
                    // a course may have changed its status: refresh the Courses page it returns to
                    var courses = Navigation.NavigationStack.OfType<Courses>().LastOrDefault();
                    if (courses != null)
                    {
                        courses.GetValidCombinedProducts();
                    }
                }

                GC.Collect();
            };
        }

        async void OnModalPushed(object sender, ModalPushedEventArgs e)
        {
            if (e.Modal != this)
                return;
            Application.Current.ModalPushed -= OnModalPushed;
            await Application.Current.MainPage.Navigation.PopModalAsync(false);
            Application.Current.MainPage = this;
        }
    }
}
