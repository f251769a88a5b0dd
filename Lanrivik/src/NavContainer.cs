/*
 * Builds the menu page inside a branded NavigationPage, installs that inner page as the
 * application's main page, and hooks its push and pop events. Popping a VideoPlayer disposes it,
 * and popping a CourseViewer makes the topmost Courses page recompute its valid combined products.
 * Garbage collection is forced on construction and after every push and pop.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Menu;
using System.Linq;

namespace Lanrivik
{
	public class NavContainer : NavigationPage
	{
		internal Bravatec.Xamarin.Forms.Menu.Menu m_Menu;

		#region set up
		public NavContainer(DataManager dataManager) : base()
		{
			Options options = dataManager.Options;
			m_Menu = new Bravatec.Xamarin.Forms.Menu.Menu(options.MenuData, dataManager);

			NavigationPage np = new NavigationPage(m_Menu) 
                                {
                                    BarBackgroundColor = options.NavBarBackground,
                                    BarTextColor = options.NavBarText
                                };

			Application.Current.MainPage = np;

			System.GC.Collect();
            np.Pushed += (sender, e) => {
				System.GC.Collect();
			};
			np.Popped += (sender, e) => {
				if (e.Page is VideoPlayer)
				{
					((VideoPlayer)e.Page).Dispose();
				}

				if (e.Page is CourseViewer)
				{
					// LastOrDefault picks the Courses page nearest the top; with none in the stack
					// nothing is refreshed.
					Courses c = (from p in np.Navigation.NavigationStack
							  where p is Courses
							  select p).Cast<Courses>().LastOrDefault();

					if (c != null)
						c.GetValidCombinedProducts();
				}
				System.GC.Collect();
			};
		}


		#endregion

	}
}
