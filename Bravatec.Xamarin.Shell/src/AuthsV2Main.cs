using System.Collections.Generic;
using System.Linq;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Bravatec.Xamarin.Shell
{
	/// <summary>
	/// Description of Authorisations.
	/// </summary>
	public class AuthsV2Main : CarouselPage
	{
		private DataManager DataManager;
		/// <summary>Interface level variable for the current parent ID of the items</summary>
		internal string s_AuthParent = "";
		/// <summary>Page level variable for the authorisation group being shown</summary>
		private string s_AuthGroupId = "Root";
		/// <summary> Page level variable to found out the device width</summary>
		private double d_DeviceWidth;
		/// <summary> Page level variable for landscape orientation </summary>
		private bool  b_Landscape;
		/// <summary>
		/// Indicates if multi select is enabled to be uploaded
		/// </summary>
		internal bool b_MultiUploadEvidence;

		/// <summary>
		/// Indicates if user wants to view resource before uploading evidence
		/// </summary>
		internal bool b_MultiViewResource;
		/// <summary>
		/// Interface level variable for evidence to be uploaded
		/// </summary>
		internal List<Generic_Configuration> l_ResourceNeedUpload = new List<Generic_Configuration>();

		/// <summary> Interface level variable to retrieve user evidence </summary>
		internal List<GenericLink> l_UserAuthEvidence = new List<GenericLink>();

		/// <summary> Interface level variable to retrieve staff evidence </summary>
		internal List<GenericLink> l_StaffAuthEvidence = new List<GenericLink>();

		/// <summary> Interface level variable to retrieve user comments </summary>
		internal List<AuthorisationAssignComment> l_UserAuthComments = new List<AuthorisationAssignComment>();

		/// <summary> Interface level variable to retrieve staff comments </summary>
		internal List<AuthorisationAssignComment> l_StaffAuthComments = new List<AuthorisationAssignComment>();

		/// <summary> Interface level variable for layout tree</summary>
		internal List<MultiUserAuthsSummary> l_Descendants  = new List<MultiUserAuthsSummary>();

		internal bool Landscape
		{
			get { return b_Landscape; }
			set { b_Landscape = value; }
		}

		private ILoadingOverlayControl _overlayController;
		public ILoadingOverlayControl OverlayController => _overlayController ??
		                                                   (_overlayController =
			                                                   DependencyService
				                                                   .Get<ILoadingOverlayControl>());


		public AuthsV2Main(DataManager dataManager, int AuthGroupID = 0, int? PushToSingleAuth = null)
		{
			DataManager = dataManager;

			// Admin status rests only on this one MultiId value; admins get no personal
			// authorisations page, only the staff list.
			var isAdmin = dataManager.MultiUser.MultiId == 692;
			// Each flag is true when at least one multi level configuration entry carries the
			// given key id.
			b_MultiUploadEvidence = dataManager.MultiUser.GenericConfigMultiLevel.Count(t =>t.Generic_Configuration_Key_Id == 503 ) > 0;
			b_MultiViewResource = dataManager.MultiUser.GenericConfigMultiLevel.Count(t => t.Generic_Configuration_Key_Id == 85) > 0;
			
			// Zero or a negative group id keeps the "Root" group.
			if (AuthGroupID > 0)
			{
				s_AuthGroupId = AuthGroupID.ToString();
			}

			this.BackgroundColor = this.DataManager.Options.PageBackground;
				
			// Uses the configured "Checklists" title when the dictionary exists and has that key,
			// else the literal "Checklists".
			this.Title = this.DataManager.Options.PageTitles != null &&
				this.DataManager.Options.PageTitles.Keys.Contains("Checklists")
				? this.DataManager.Options.PageTitles["Checklists"]
					: "Checklists";
			if (AuthGroupID > 0)
			{
				// Fire and forget: the constructor returns before the title arrives, so the
				// configured title shows until the call succeeds.
				RenameTitle();
			}

			// Change Page Levels
			this.BackgroundColor = this.DataManager.Options.PageBackground;

			NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

			#region Section 2 - Add list of all users authorisations
			if (!isAdmin)
			{
				// For all users and admins
				p_UserAuths = new AuthsV2User(DataManager,
				                              this,
				                              s_AuthGroupId,
				                              this.DataManager.MultiUser.Firstname + " " +
				                              this.DataManager.MultiUser.Surname, AuthGroupID, PushToSingleAuth); // Add AuthsPage
				this.Children.Add(p_UserAuths);
			}

			#endregion

			#region Section 3 - GET LIST OF ALL STAFF and add 'add' button
			// The staff list is built but not added as a child; it only appears after SwitchPage
			// selects it.
			if (DataManager.MultiUser != null && AuthGroupID == 0)
			{
				p_StaffAuths = new AuthsV2StaffList(this.DataManager, this);
			}
			#endregion

		}

		/// <summary>
		/// Async void, so any fault must be caught here; failures and empty results leave the
		/// current title in place.
		/// </summary>
		private async void RenameTitle()
		{
			try
			{
				await Task.Run(async () =>
				{
					var (success, l_Titles) = await DataManager.api
					                                           .CallApiAsync<List<Generic_Configuration>>(
						                                           "/v1/authorisations/ChangeGroupDescriptions" +
						                                           "?AuthGroupId=" + s_AuthGroupId);

					if (success && l_Titles.Count > 0)
					{
						// The call runs on a worker thread, so the title change is sent back to
						// the UI thread.
						Device.BeginInvokeOnMainThread(() => { Title = l_Titles[0].Value; });
					}
				});
			}
			catch (System.Exception)
			{
			}
			
			
		}


		/// <summary>
		/// Common things between Authorisation pages to capture landscape or portrait
		/// Also scroll to a newly added nav button if there are more nav buttons than space available to display them
		/// Can't scroll nav bar until it is drawn and we have its width - so wait until device width is known for new
		/// layout
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected override void OnSizeAllocated(double width, double height)
		{
			// Width is stored on every allocation so nav bar scrolling uses the width of the new
			// layout.
			base.OnSizeAllocated(width, height);

			d_DeviceWidth = width;

			// Equal width and height counts as landscape.
			if (width < height)
			{
				b_Landscape = false;

				//Portrait

				if (p_UserAuths != null)
				{
					// Pages may be null: the user page is not built for admins.
					p_UserAuths.ScrollNavButtonIntoView(width);
				}
			}
			else
			{
				//Landscape 
				b_Landscape = true;

				if (p_UserAuths != null)
				{
					p_UserAuths.ScrollNavButtonIntoView(d_DeviceWidth);
				}
			}

			if (p_StaffAuths != null)
			{
				p_StaffAuths.ScrollNavButtonIntoView(d_DeviceWidth);
			}
		}

		/// <summary>
		/// Enumerator to control page to go to on callback from server. Add further destinations to this list.
		/// </summary>
		public enum AuthorisationsPages
		{
			/// <summary> Set value to call for UserAuthorisations</summary>
			UserAuthorisations,
			/// <summary> Set value to call for StaffAuthorisations</summary>
			StaffAuthorisations
		}

		/// <summary>
		/// Switch the page - also clears page so that authorisations redraws and calls for latest data
		/// </summary>
		/// <param name="NewPage">Page to see</param>
		internal void SwitchPage(AuthorisationsPages NewPage)
		{
			// Clearing the children first makes the chosen page redraw and fetch the latest data
			// when added back.
			this.Children.Clear();

			Device.BeginInvokeOnMainThread(() =>
			{

				switch (NewPage)
				{
					case AuthorisationsPages.UserAuthorisations:
						// Assumes the matching page was built by the constructor; for admins the
						// user page is null, and with a group id above zero the staff page is
						// null.
						this.Children.Add(p_UserAuths);
						p_UserAuths.RedrawPage("Root");
					
						break;
					case AuthorisationsPages.StaffAuthorisations:
						// Set before adding the page so its appearing handler skips, since the
						// list is drawn here from l_Descendants.
						p_StaffAuths.b_SkipOnAppearing = true;
						this.Children.Add(p_StaffAuths);
						// Breadcrumbs are reset so the staff list starts again from the top level.
						p_StaffAuths.l_Breadcrumbs.Clear();
					
						p_StaffAuths.DrawStaffList(l_Descendants);
				
						break;
				}
			});

		}


		internal AuthsV2User p_UserAuths;
		internal AuthsV2StaffList p_StaffAuths;
	}
}
