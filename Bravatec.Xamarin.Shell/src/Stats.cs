using Xamarin.Forms;

#pragma warning disable 0029
#pragma warning disable 0660
#pragma warning disable 0661
#pragma warning disable 1591

namespace Bravatec.Xamarin.Shell 
{
	/// <summary>
	/// Page to the display user's individual certification, employee certifications, training history, and training course progress.
	/// </summary>
	public class Stats : CarouselPage
	{	
		internal StatsIndividual p_IndStats;
		internal StatsHierarchy p_Hierarchy;
		internal StatsDescendantsV2 p_DescStatsV2;
		internal StatsTimeline p_TrainRec;
		internal StatsCertificates p_Certs;

		Page PreviousPage;
		DataManager dm;

		double d_DeviceWidth; 
		bool b_Landscape;
		internal bool Landscape { get => b_Landscape; set => b_Landscape = value; }

		/// <summary>
		/// Construct a Stats page for the app.
		/// </summary>
		/// <param name="dataManager">A fully initialized app Data Manager.</param>
		public Stats (DataManager dataManager)
		{
			dm = dataManager;
			BackgroundColor = dataManager.Options.PageBackground;
			Padding = 0;

			// Falls back to "Stats" when the options have no title map or no "Stats" entry.
			Title = (dataManager.Options.PageTitles != null && dataManager.Options.PageTitles.Keys.Contains("Stats")) ? dataManager.Options.PageTitles["Stats"] : "Stats";
			if (dataManager.Options.BackgroundImage != null)
			{
				BackgroundImageSource = dataManager.Options.BackgroundImage;
			}

			global::Xamarin.Forms.NavigationPage.SetHasBackButton(this, dataManager.Options.ShowNavbarButtons);
			global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, dataManager.Options.ShowNavBarMenu);

			p_IndStats = new StatsIndividual(dataManager, this);
			Children.Add(p_IndStats);

			// Child pages should only be fetched when a user is logged in
			if (dataManager.MultiUser != null)
			{
				p_TrainRec = new StatsTimeline(dataManager, this);
				// A null HasDescendants is treated like false, so the hierarchy and descendant
				// pages stay null.
				if(dataManager.MultiUser.HasDescendants != null)
				{
					if (dataManager.MultiUser.HasDescendants.Value)
					{
						p_DescStatsV2 = new StatsDescendantsV2(dataManager, this);
						p_Hierarchy = new StatsHierarchy(dataManager, this);
					}
				}
			}

			// p_Certs is never assigned in this class, so this block and the other p_Certs checks
			// only act if it is set elsewhere.
			if (p_Certs != null)
			{
				p_Certs.AutomationId = "sts_Certificates";
			}

			CurrentPageChanged += (sender, e) =>
			{
				UpdatePage();
			};
		}

		void UpdatePage()
		{
		}

		/// <summary>
		/// Runs on each size change, including rotation, so child nav buttons are re-scrolled for
		/// the new width.
		/// </summary>
		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height); //must be called

			d_DeviceWidth = width;

			// A square size (width equal to height) counts as landscape.
			if (width < height)
			{
				b_Landscape = false;
				if (p_TrainRec != null)
				{
					p_TrainRec.ScrollNavButtonIntoView(width);
				}
			}
			else
			{
				b_Landscape = true;
				if (p_TrainRec!= null)
				{
					p_TrainRec.ScrollNavButtonIntoView(d_DeviceWidth);
				}
			}

			// Always do if possible
			if (p_DescStatsV2 != null)
			{
				p_DescStatsV2.ScrollNavButtonIntoView(d_DeviceWidth);
			}
			if (p_Certs != null)
			{
				p_Certs.ScrollNavButtonIntoView(d_DeviceWidth);
			}
		}

		/// <summary>
		/// Only one child is shown at a time: Children is cleared and then refilled with the
		/// requested page.
		/// </summary>
		internal void SwitchPage(StatsPage NewPage)
		{
			// The change to Children is queued on the main thread, so callers may be on any thread
			// and the switch happens after this method returns.
			Device.BeginInvokeOnMainThread(() =>
			{
				Children.Clear();
				switch (NewPage)
				{
					case StatsPage.MyStats:
						Children.Add(p_IndStats);
						p_IndStats.ScrollNavButtonIntoView(d_DeviceWidth);
						break;
					case StatsPage.Employees:
						Children.Add(p_Hierarchy);
						p_Hierarchy.ScrollNavButtonIntoView(d_DeviceWidth);
						break;
					case StatsPage.DescStats:
						Children.Add(p_DescStatsV2);
						p_DescStatsV2.ScrollNavButtonIntoView(d_DeviceWidth);
						break;
					case StatsPage.Timeline:
						Children.Add(p_TrainRec);
						p_TrainRec.ScrollNavButtonIntoView(d_DeviceWidth);
						break;
				}
				return;
			});
		}

		/// <summary>
		/// Even though just 'used' products are referenced, data from
		/// completed training for non-used has been added to the data list.
		/// </summary>
		internal void ProductsUsedLoaded()
		{
			// Each reload is skipped when its page was never created, for example when no user is
			// logged in.
			if (p_TrainRec != null)
			{
				p_TrainRec.LoadLoggedInUserTrainingRecord();
			}
			if (p_Certs != null)
			{
				p_Certs.LoadLoggedInUserCerts();
			}
		}
	}
}
