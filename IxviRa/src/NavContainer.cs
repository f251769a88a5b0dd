/*
 * Builds the signed-in navigation around the menu, installs it as the app's main page, and hooks
 * its push and pop events to release resources. Popping a video player disposes it. Popping a
 * course viewer asks the last Courses page still in the stack to recompute its valid combined
 * products.
 */
using System;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell;
using Xamarin.Forms;

namespace IxviRa
{
    public class NavContainer : NavigationPage
    {
        /// <summary>
        /// Read by App.OnResume to decide whether push information should be handled.
        /// </summary>
        internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;

        public NavContainer(Bravatec.Xamarin.Shell.DataManager dataManager)
        {
            var options = dataManager.Options;
            m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);
            NavigationPage nav = new NavigationPage(m_Menu);
            nav.BarBackgroundColor = options.NavBarBackground;
            nav.BarTextColor = options.NavBarText;
            // The NavContainer itself is not shown; the inner nav becomes the main page, and every
            // handler below is attached to it.
            Application.Current.MainPage = nav;
            GC.Collect();

            nav.Pushed += (sender, e) =>
            {
                GC.Collect ();
            };

            nav.Popped += (sender, e) =>
            {
                //dispose media
                if (e.Page is Bravatec.Xamarin.Shell.VideoPlayer)
                {
                    (e.Page as Bravatec.Xamarin.Shell.VideoPlayer).Dispose();
                }

                if(e.Page is Bravatec.Xamarin.Shell.CourseViewer)
                {
                    // Reads nav's NavigationStack, the one actually shown, and takes the
                    // last Courses page there, if any.
                    var courses = nav.Navigation.NavigationStack.Where(w => w is Bravatec.Xamarin.Shell.Courses).Cast<Bravatec.Xamarin.Shell.Courses>().LastOrDefault();
                    if(courses != null)
                    {
                        courses.GetValidCombinedProducts();
                    }
                }

                GC.Collect();
            };
        }
    }
}
