/*
 * Builds the signed-in menu, places it inside a styled NavigationPage that becomes the
 * application's main page, and hooks that page's navigation events. Every push and pop forces a
 * garbage collection, a popped VideoPlayer is disposed, and leaving a CourseViewer refreshes
 * course progress.
 */
using System;
using Bravatec.Xamarin.Shell;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;
using System.Linq;
using Menu = Bravatec.Xamarin.Forms.Menu.Menu;

namespace ObdeVo
{
	public class NavContainer : NavigationPage
	{
		internal Menu m_Menu;

		public NavContainer(DataManager dataManager)
		{
			Options options = dataManager.Options;
			m_Menu=new Menu(options.MenuData,dataManager);
			NavigationPage navigationPage = new NavigationPage(m_Menu);
			navigationPage.BarBackgroundColor=options.NavBarBackground;
			navigationPage.BarTextColor=options.NavBarText;
			// The inner navigationPage, not this NavContainer, becomes MainPage, so the handlers
			// attached below are the ones that act on later navigation.
			Application.Current.MainPage=navigationPage;
			System.GC.Collect();
			navigationPage.Pushed+=delegate(object sender,NavigationEventArgs e)
			{
				System.GC.Collect();
			};
			navigationPage.Popped+=delegate(object sender,NavigationEventArgs e)
			{
				if(e.Page is VideoPlayer)
				{
					((VideoPlayer)e.Page).Dispose();
				}
				if(e.Page is CourseViewer)
				{
					// Returning from a CourseViewer refreshes the nearest Courses page still on
					// the shown navigation page's stack, so progress made in the course shows up.
					Courses courses=Enumerable.LastOrDefault(Enumerable.Cast<Courses>(Enumerable.Where(navigationPage.Navigation.NavigationStack,(Page w)=>w is Courses)));
					if(courses!=null)
					{
						courses.GetValidCombinedProducts();
					}
				}
				System.GC.Collect();
			};
		}
	}
}
