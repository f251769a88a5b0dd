using System;
using System.Collections.Generic;
using System.Linq;

using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Shell.Classes;

using Xamarin.Forms;
using System.Threading.Tasks;

namespace Bravatec.Xamarin.Shell
{
	public partial class AuthsV2StaffList : Bravatec.Xamarin.Forms.Menu.MenuContainerPage
	{
		//Event fired when user toggle the name checkbox. either pulling back all the descendants or back to just the direct users
		private void cb_StateChanged(object sender, EventArgs e)
		{
			// Every nav checkbox sits in its own Grid inside the nav StackLayout, and these casts
			// rely on that shape. The Grid's ClassId identifies the filter.
			Checkbox cb_Sender = (Checkbox)sender;

			Grid g_Parent = (Grid)cb_Sender.Parent;

			StackLayout sl_nav = ((StackLayout)g_Parent.Parent);

			//One Level and Full Depth Checkbox
			if(cb_Sender.ClassId == "All")
			{ 
				//Clear the other checkboxes
				if(cb_Sender.IsChecked)
				{
					//Clear the other checkboxes since we are full depth or one level
					foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid && w.ClassId != g_Parent.ClassId))
					{
						// The Grid can hold other views; grids without a checkbox are skipped.
						Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

						if(cb != null)
						{
							cb.IsChecked = false;
						};

					}

					//Assume its true to start with
					b_AllDescendants = true;


					//Start with the one we know is all descendants
					s_ParentPage.l_Descendants = l_AllDescendantUsers;

					//Group by the multiuser id in the summary
					s_ParentPage.l_Descendants = s_ParentPage.l_Descendants.GroupBy(s => s.MultiUserId).Select(t => t.First()).ToList();


					//Clear the filters if its not staff list mode
					if(!b_StaffList)
					{
						// Outside staff list mode, "All" means no type filter, so any chosen types
						// are dropped.
						l_AuthFilters.Clear();
					};
				}

				//Staff List filtering
				if (b_StaffList)
				{
					//Set Outstanding filter to inverse of all descendants
					b_Outstanding = !cb_Sender.IsChecked;

				}

			}
			else if(b_StaffList)
			{
				//Clear the All Descendants checkbox
				foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid && w.ClassId == "All"))
				{
					Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

					if(cb != null)
					{
						cb.IsChecked = false;
					};

				}

				//Always false as its direct only
				b_AllDescendants = false;
				//Change the dataset for the auths to direct users
				s_ParentPage.l_Descendants = l_DescendantUsers;
				//Group by the multiuser id in the summary
				s_ParentPage.l_Descendants = s_ParentPage.l_Descendants.GroupBy(s => s.MultiUserId).Select(t => t.First()).ToList();

				//Uncheck to check our purpose
				if(cb_Sender.IsChecked)
				{	
					//Set Outstanding filter to true
					b_Outstanding = true;
				}

			}
			else if(!cb_Sender.IsChecked) //Not Staff List False State or not staff list auths off
			{
				//Clear the full depth/one level
				foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid && w.ClassId == "All"))
				{
					Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

					if(cb != null)
					{
						cb.IsChecked = false;
					};

				}

				// A null list means no filter has been recorded yet, so it is rebuilt from the
				// other checked boxes, skipping "All" and the sender that has just been cleared.
				if(l_AuthFilters == null) //If the list hasnt been initalized we need to go through the nav buttons, add any in checked state to the list and then remove 
				{
					//Clear the other existing filters
					foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid && w.ClassId != "All" && w.ClassId != cb_Sender.ClassId))
					{
						Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

						if(cb != null) //Its a filter, so lets seee if its checked
						{
							if(cb.IsChecked) //Ya its checked, Add to the filters collection
							{

								if(l_AuthFilters == null)
								{
									l_AuthFilters = new List<string>{ cb.ClassId }; 
								}
								else
								{
									l_AuthFilters.Add(cb.ClassId);
								};
								
							};
						};

					}
				}
				else
				{
					// Only the sender's id is removed; this branch assumes the list already holds
					// it, and Remove is a no-op when it doesn't.
					l_AuthFilters.Remove(cb_Sender.ClassId); 
				};

			}
			else //Not Staff List filter checked
			{
				//Clear the full depth/one level
				foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid && w.ClassId == "All"))
				{
					Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

					if(cb != null)
					{
						cb.IsChecked = false;
					};

				}

				//Add the checked filter to the filters collection
				l_AuthFilters.Add(cb_Sender.ClassId);
			}

			//Go through the checkboxes and see if any buttons are checked. if none, check the sender again
			bool b_NoOtherFiltersApplied = true;
			// Runs after every branch, so the nav can never be left with all boxes cleared; on the
			// final sweep the sender is turned back on.
			foreach(View v_Bool in sl_nav.Children.Where(w=> w is Grid))
			{
				Checkbox cb = (Checkbox)((Grid)v_Bool).Children.FirstOrDefault(f => f is Checkbox);

				if(cb != null && cb.IsChecked) //no need to evaluate further cause we have at least one checked button
				{
					b_NoOtherFiltersApplied = false;
					break;
				}
			}

			//Check the sender if no others are checked
			if(b_NoOtherFiltersApplied)
			{
				// Setting IsChecked again may raise this handler once more, this time with the box
				// checked.
				cb_Sender.IsChecked = true;
			};
		}
		

		internal void ScrollNavButtonIntoView(double deviceWidth)
		{
			// Only acts when the first child of the content Grid is the nav buttons bar; otherwise
			// nothing happens.
			if(((Grid)Content).Children[0] is AuthorisationsNavButtons)
			{
				((AuthorisationsNavButtons)((Grid)Content).Children[0]).DelayedScrollIntoView(deviceWidth);
			};
		}

		private async void GetStaffCounts()
		{
			try
			{
				(bool r_bool, List<AuthorisationAssignToolCount> response) = await DataManager.api.CallApiAsync<List<AuthorisationAssignToolCount>>("/v1/authorisations/AuthorisationToolCount");

				if(r_bool)
				{
					// On a failed call the earlier counts stay in place.
					l_OutstandingDescendants = response;
				}

				// Not awaited: the excluded-group and manager-only calls run alongside each other
				// with no fixed order of completion.
				CheckForExcludedGroups();
				GetManagerOnlyAuths();
			}
			catch(Exception e)
			{
				DataManager.GenericFaultHandling(e);
			}
		}


		private async void CheckForExcludedGroups()
		{
			try
			{
				(bool r_bool, List<Generic_Configuration> response) = await DataManager.api.CallApiAsync<List<Generic_Configuration>>("/v1/authorisations/ExcludeGroups");

				if(r_bool)
				{
					// Filtering works on a copy, so l_DescendantAssigns itself keeps every
					// assignment.
					List<AuthorisationAssignV2> ls_Assigns = l_DescendantAssigns.ToList();

					foreach (Generic_Configuration gc in response)
					{
						// A configuration value matches when it contains both "TD:" plus the role
						// description with spaces removed and "/" turned into "_", and "TID:" plus
						// the top role id. For example "Area / North" becomes "TD:Area_North".
						foreach (AuthorisationAssignV2 a in ls_Assigns.Where(w => gc.Value.Contains("TD:" + w.TopRoleDescription.Replace(" ", "").Replace("/", "_")) && gc.Value.Contains("TID:" + w.TopMostRoleId)).ToList())
						{
							ls_Assigns.Remove(a);
						}
					}

					DrawStaffList(s_ParentPage.l_Descendants);
				}
			}
			catch
			{

			}
		}

		private async void GetManagerOnlyAuths()
		{
			try
			{
				(bool r_bool, List<Generic_Configuration> response) = await DataManager.api.CallApiAsync<List<Generic_Configuration>>("/v1/authorisations/ManagerOnlyAuths");

				if(r_bool)
				{
					l_ManagerOnlyAuths = response;
				}
			}
			catch(Exception e)
			{
				DataManager.APIFaultMessage("authorisations/ManagerOnlyAuths");
			}
		}


		public void GetCommentsForUser()
		{
			try
			{

				Api Api = new Api(null, null);

				// Blocks the calling thread until the call ends; a null result makes ToList throw,
				// and the catch then skips drawing.
				List<AuthorisationAssignComment> l_StaffAuthComments = Task.Run(async () => 
				{
					return (await Api.CallApiAsync<List<AuthorisationAssignComment>>("/v1/authorisations/AuthCommentList?MultiUserid=" + i_StaffMuid)).Item2;

				}).Result;


				s_ParentPage.l_StaffAuthComments = l_StaffAuthComments.ToList();

				DrawStaffAuths();
			}
			catch(Exception e)
			{
				e.ToString();
				return;
			}
		}


		public void DrawStaffAuths()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				//Get a filtered list so i can be useful in the future for a multi select staff preview
				List<AuthorisationAssignV2> l_DescendantUserAssigns = new List<AuthorisationAssignV2>();

				l_DescendantUserAssigns = l_DescendantAssigns.Where(w => w.MultiUserId == i_StaffMuid).ToList();
				// An empty or "0" group id is treated as the root group.
				s_ParentGroupId = s_ParentGroupId == "" | s_ParentGroupId == "0" ? "Root" : s_ParentGroupId;

				LoadStaffList(l_DescendantUserAssigns);

				return;
			});
		}
	}
}
