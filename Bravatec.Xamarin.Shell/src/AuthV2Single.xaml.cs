/*
 * Loads the resources for an authorisation assignment from the bookshelf API one at a time, shows
 * them as tappable rows, and sets the assignment's status switch and colours. CallResourceItems
 * fetches the first id in l_ResourceIds on a worker thread and passes the record to
 * GetResourcesCompleted. That method appends it, drops the id, refreshes the status on the main
 * thread and fetches the next id until i_ResourceCount is reached or no ids remain, then calls
 * DrawResources. UploadEvidence asks the user for evidence to attach and checks storage permission
 * for files. GetComments turns the assignment's comments into activity entries before DrawActivity
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.Controllers;
using FFImageLoading.Svg.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell
{
	public partial class AuthV2Single : MenuContainerPage
	{
		/// <summary>
		/// l_ResourceIds must be non-empty here, because First() throws on an empty list. The outer
		/// task waits for the inner API call, then runs GetResourcesCompleted on the same worker
		/// thread, so any UI work inside it has to go through BeginInvokeOnMainThread.
		/// </summary>
		private async void CallResourceItems()
		{
			await Task.Run(() => {
				var resource = Task.Run(async () =>
				{
					// Only Item2, the record, is passed on, and GetResourcesCompleted treats a
					// null record as a failed fetch for that id.
					var result = await dataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={l_ResourceIds.First()}&GetAzureUrl=true");
					return result.Item2;
				}).Result;

				GetResourcesCompleted(resource);
				return;
			});
		}

		/// <summary>
		/// The checks run in order of precedence and each branch returns, so a later one cannot
		/// overwrite an earlier one. For example, NA equal to 1 with an AuthorisedDate set still
		/// shows Not Applicable. An NA holding any other value falls through to the next checks.
		/// </summary>
		private void changeStatus(AuthorisationAssignV2 aav)
		{
			// Not Applicable
			if (aav.NA.HasValue)
			{
				if (aav.NA.Value == 1)
				{
					sw_SelfAuth.IsChecked = false;                
					lbl_Status.Text = "Not Applicable";
					lbl_Status.TextColor = Color.FromHex("3F3D56");
					bv_Inner.Color = Color.FromHex("ECECF0");
					bv_Outer.Color = Color.FromHex("ECECF0");
					return;
				}
			}

			// Authorised
			if (aav.AuthorisedDate.HasValue)
			{
				sw_SelfAuth.IsChecked = true;
				lbl_Status.Text = "Authorised";
				lbl_Status.TextColor = Color.FromHex("32B989");
				bv_Inner.Color = Color.FromHex("ADE3D0");
				bv_Outer.Color = Color.FromHex("ADE3D0");
				return;
			}

			// Awaiting Manager
			if (aav.SelfAuthDate.HasValue)
			{
				// After self-authorisation the switch shows on only when b_EmployeeView is true.
				sw_SelfAuth.IsChecked = (b_EmployeeView ?  true : false);
				lbl_Status.Text = "Awaiting Manager";
				lbl_Status.TextColor = Color.FromHex("FF9508");
				bv_Inner.Color = Color.FromHex("FFDCAD");
				bv_Outer.Color = Color.FromHex("FFDCAD");
				return;
			}
		
			// Not Started
			if (dataManager.l_ResourceIdsViewed.Where(t => t.ResourceId.In(this.l_ResourcesConfig.Select(s => (int)s.ResourceId).ToArray())).Count() == 0 && l_AuthActivities.Count == 0)
			{
				sw_SelfAuth.IsChecked = false;
				lbl_Status.Text = "Not Started";
				lbl_Status.TextColor = Color.FromHex("B5B5B5");
				bv_Inner.Color = Color.FromHex("FFFFFF");
				bv_Outer.Color = Color.FromHex("B5B5B5");
			}
			else // Started
			{
				// Started differs from Not Started only in its label text.
				sw_SelfAuth.IsChecked = false;
				lbl_Status.Text = "Started";
				lbl_Status.TextColor = Color.FromHex("B5B5B5");
				bv_Inner.Color = Color.FromHex("FFFFFF");
				bv_Outer.Color = Color.FromHex("B5B5B5");
			}       
		}

		private async void UploadEvidence()
		{
			// Nothing happens while isUploading is set.
			if (isUploading) return;

			// Cancel or dismissing the sheet returns a value that matches no case, so the switch
			// does nothing.
			var action = await DisplayActionSheet("Attach", "Cancel", null, "Photos", "Videos", "Files");

			switch (action)
			{
				case "Photos":
					await AttachPhotos();
					break;

				case "Videos":
					await AttachVideos();
					break;

				case "Files":
					var requiredPermission = Permission.Storage;
					// Storage permission is checked only for the Files option. Photos and videos
					// go straight to their attach methods.
					var persmissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(requiredPermission);

					if (persmissionStatus != PermissionStatus.Granted)
					{
						// The rationale notice is shown before the system request, and only when
						// the platform says one should be shown.
						if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(requiredPermission))
						{
							await DisplayAlert("Notice", "This app requires access to your storage. Please allow this permission in your settings.", "OK");
						}
						await CrossPermissions.Current.RequestPermissionsAsync(requiredPermission);
						// The status is read again after the request, and that new status decides
						// whether to continue.
						var newPermissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(requiredPermission);
						if (newPermissionStatus != PermissionStatus.Granted)
						{
							// DisplayAlert returns true for the accept button "OK", which opens
							// the app settings. "Back" just leaves without attaching anything.
							if (await DisplayAlert("Required Permission Not Approved", "In order to upload a document, you must first grant us the neccessary permissions", "OK", "Back"))
							{
								CrossPermissions.Current.OpenAppSettings();
							}
							return;
						}
					}

					// On a platform that is neither Android nor iOS, nothing is attached.
					if (Device.RuntimePlatform == Device.Android)
					{
						await AttachFileAndroid();
					}
					else if (Device.RuntimePlatform == Device.iOS)
					{
						await AttachFileIOS();
					}

					break;
			}
		}

		private async Task UploadEvidenceV2()
		{
			// A null result means the user picked nothing, so no overlay is shown and nothing is
			// uploaded.
			var fileData = await MediaController.GetFileUserActionAsync(dataManager, "Photos", "Videos", "Files");

			if (fileData != null)
			{
				// The overlay text is changed and the overlay shown only when it is not already
				// visible.
				if (OverlayController != null && !OverlayController.IsOverlayVisible())
				{
					OverlayController.ChangeOverlayText("Uploading Evidence");
					OverlayController.ShowOverlay();
				}

				UploadFileApi(fileData);
			}
		}

		private void GetResourcesCompleted(Resources result)
		{
			try
			{
				if (result != null)
				{
					// A new Resources is built by copying the fields one by one, instead of
					// keeping the API object.
					l_ResourcesConfig.Add(new Resources() {
										  Active = result.Active,
										  AmendDate = result.AmendDate,
										  MultiId = result.MultiId,
										  ResourceType = result.ResourceType,
										  FileName = result.FileName,
										  DefaultMedia = result.DefaultMedia,
										  ThumbnailResourceId = result.ThumbnailResourceId,
										  Description = result.Description,
										  Category = result.Category,
										  ResourceCategoryId = result.ResourceCategoryId,
										  DisplayOrder = result.DisplayOrder,
										  ReviewMonths = result.ReviewMonths,
										  ResourceId = result.ResourceId,
										  AzureUrl = result.AzureUrl
										 });

					// Removing the fetched id means the next fetch's l_ResourceIds.First() points
					// at the following id.
					l_ResourceIds.Remove(Convert.ToInt32(result.ResourceId));
				}
				else if (l_ResourceIds.Any())
				{
					// A failed fetch skips that id so the next call moves on to the following one.
					l_ResourceIds.Remove(l_ResourceIds.First());
				}

				// The status is refreshed after each fetch, so the Started check sees the
				// resources loaded so far.
				Device.BeginInvokeOnMainThread(() => {
					changeStatus(currentAuthAssign);
				});

				// Recurses once per remaining resource, so five resources give five nested calls.
				// If a fetch returns null nothing is added and that id is skipped, so the recursion
				// ends once no ids remain.
				if (l_ResourcesConfig.Count < i_ResourceCount && l_ResourceIds.Any())
				{
					// Example: i_ResourceCount 3 and ids [4,7,9]. Fetching 4 leaves [7,9] with 1
					// loaded, and the loop continues. After 9 there are 3 loaded, so it stops and
					// the resources are drawn.
					var resource = Task.Run(async () =>
					{
						var result1 = await dataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={l_ResourceIds.First()}&GetAzureUrl=true");
						return result1.Item2;
					}).Result;
					GetResourcesCompleted(resource);
				}
				else
				{
					// Drawing is passed to the main thread because this method runs on a worker
					// thread.
					Device.BeginInvokeOnMainThread(() => {
						DrawResources(l_ResourcesConfig);
					});
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from the awaited API call, goes to
				// GenericFaultHandling, and DrawResources is then not reached.
				dataManager.GenericFaultHandling(ex);
			}
		}

		/// <summary>
		/// The caller lower-cases the type first, so "JPG" gives icon_img. Any type not listed, pdf
		/// included, falls to icon_pdf.
		/// </summary>
		private string ResourceIcon(string fileType)
		{
			string icon = "";
			switch (fileType)
			{
				case "bmp":
				case "jpg":
				case "png":
				case "gif":
				case "image":
				case "jpeg":
					icon = "icon_img";
					break;
				case "wma":
				case "mp3":
				case "wav":
				case "audio":
					icon = "icon_audio";
					break;
				case "wmv":
				case "mp4":
					icon = "icon_video";
					break;
				case "ppt":
				case "pptx":
					icon = "icon_ppt";
					break;
				case "url":
					icon = "icon_link";
					break;
				default:
					icon = "icon_pdf";
					break;
			}
			return icon;
		}

		/// <summary>
		/// b_AllResourcesViewed is true when the number of viewed entries matching the list equals
		/// the list size. An empty list with no matches gives 0 == 0, which is true. Rows are drawn
		/// in ResourceId order, whatever order they were fetched in.
		/// </summary>
		private void DrawResources(List<Resources> l_List)
		{
			// First determine whether all resources have been watched
			b_AllResourcesViewed = dataManager.l_ResourceIdsViewed.Where(t => t.ResourceId.In(l_List.Select(s => (int)s.ResourceId).ToArray())).Count() == l_List.Count;

			// Now draw each resource
			foreach (var r in l_List.OrderBy(o => o.ResourceId))
			{
				// Identify whether the employee has viewed this resource
				var b_Viewed = dataManager.l_ResourceIdsViewed.Count(c => c.ResourceId == r.ResourceId) > 0;

				// Drawing
				var g = new Grid()
				{
					BackgroundColor = Color.White,
					HeightRequest = 60,
					ClassId = r.ResourceId.ToString(),
					AutomationId = "ath_ResourceOpen"
				};
				// The grid has one row and three columns: a 50-unit icon column, a star-sized
				// description column, and a 50-unit tick column.
				g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Absolute) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Absolute) });

				// File type icon
				g.Children.Add(new SvgCachedImage {
							   Source = SvgImageSource.FromResource($"Bravatec.Xamarin.Shell.Images.{ResourceIcon(r.ResourceType.ToLower())}.svg"),
							   HorizontalOptions = LayoutOptions.Center,
							   VerticalOptions = LayoutOptions.Center,
							   Margin = new Thickness(5.0, 5.0),
							   DownsampleToViewSize = true,
							   HeightRequest = 25,
							   WidthRequest = 25
							   }, 0, 0);

				// Viewed?
				if (b_Viewed)
				{
					// The tick goes in column 2 only for resources the employee has viewed.
					g.Children.Add(new CachedImageExtended(){ Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png"), 
															  HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, 
															  Margin = new Thickness(5.0,5.0), DownsampleToViewSize = true, HeightRequest = 15, WidthRequest = 15}, 
																			 2, 0);
				}
				else
				{
					// Rows not yet viewed get a different background in place of the tick.
					g.BackgroundColor = Color.FromHex("F5F5F5");
				}

				// Filename
				g.Children.Add(new Label {
							   Text = r.Description,
							   FontSize = dataManager.Options.SecondaryTextSize,
							   TextColor = dataManager.Options.DarkText,
							   HorizontalOptions = LayoutOptions.Start,
							   LineBreakMode = LineBreakMode.WordWrap,
							   FontAttributes = FontAttributes.None,
							   VerticalOptions = LayoutOptions.Center,
							   FontFamily = dataManager.Options.TextFamilyBold
							  },
							   1, 0);

				// Border
				g.Children.Add(new BoxView {
							   Color = Color.FromHex("E5E5E5"),
							   HeightRequest = 1,
							   VerticalOptions = LayoutOptions.Start,
							   HorizontalOptions = LayoutOptions.FillAndExpand
							  },
							   0, 3, 0, 1);

				// The tap handler fetches the record again and uses the returned FileName and
				// AzureUrl, not the copy held in the list.
				g.GestureRecognizers.Add(new TapGestureRecognizer() {
										 Command = new Command(
											 async (x) => 
											 {
												// Could this doc be powerpoint? If so, direct to Desktop view.
												if (r.FileName.EndsWith("pptx") || r.FileName.EndsWith("ppt"))
												{
													if (!(await DisplayAlert("Warning", "Powerpoints display better on a desktop, but you may still open this resource.", "Continue", "Cancel")))
													{
														return;
													}
												}

												// ResourceId is floored and cast to int to build the
												// query id.
												int i_ResourceId = (int)Math.Floor(r.ResourceId);
												var resp = await Task.Run(async () =>
												{
													return await dataManager.api.CallApiAsync<Resources>($"/v1/bookshelf/ResourceId?Id={i_ResourceId}&GetAzureUrl=true");
												});

												bool success = resp.Item1;

												Resources allResourceDetails = resp.Item2;

												// Opening needs both the success flag in Item1 and a
												// non-null record.
												if (success && allResourceDetails != null)
												{
													EvidenceType = false;
													r_ClickedResource = allResourceDetails;

													// A file name that is itself an http or https
													// address is opened directly. Any other file is
													// opened through its AzureUrl.
													if (allResourceDetails.FileName.ToLower().StartsWith("http://", StringComparison.Ordinal) || r_ClickedResource.FileName.ToLower().StartsWith("https://", StringComparison.Ordinal))
													{
														OpenBookshelfItem(Convert.ToInt32(r_ClickedResource.ResourceId), r_ClickedResource.FileName, r_ClickedResource.Description);
													}
													else
													{
														try
														{
															if (EvidenceType)
															{
																OpenItem(gl_Clicked.Link_Id, r_ClickedResource.AzureUrl, gl_Clicked.Link_Description);
															}
															else
															{
																OpenBookshelfItem(Convert.ToInt32(r_ClickedResource.ResourceId), r_ClickedResource.AzureUrl, r_ClickedResource.Description);
															}
														}
														catch (Exception)
														{
															// An exception from the open calls is reported to
															// the user as a failed download.
															await DisplayAlert("Oops", "File has failed to download. Please wait and try again or contact uploader", "OK");
														}
													}
												}
												else
												{
													await DisplayAlert("Oops", "File has failed to download. Please wait and try again or contact uploader", "OK");
												}
											}
								        )
								     });
				sl_Resources.Children.Add(g);
			}
		}

		private void GetComments()
		{
			try
			{
				// Only comments for the current assignment that are not archived are kept.
				var comments = l_AllComments.Where(c => c.AuthorisationAssignId == currentAuthAssign.AuthorisationAssignId && !c.Archived).ToList();
				foreach (var comment in comments)
				{
					// The initials come from the first character of each name, so an empty first
					// name or surname throws. The catch below then stops adding the remaining
					// comments.
					l_AuthActivities.Add(new AuthActivity() { Type = EntryType.Comment, EntryContent = comment.Comment.DecodeEncodedNonAsciiCharacters(), EntryDate = comment.Create_Date, 
														   EntryHeading = comment.Firstname + " " + comment.Surname, 
														   EntryInitials = comment.Firstname[0].ToString() + comment.Surname[0].ToString(), BGColour = Color.White, 
														   HeaderColour = dataManager.Options.DarkText, EntryId = (int)comment.Id, Create_Id = comment.Create_Id });
				}
			}
			catch (Exception)
			{
				// There may not be comments
			}

			// DrawActivity runs whether or not the comments loaded.
			Device.BeginInvokeOnMainThread(() =>
			{
				DrawActivity();
			});
		}
	}
}
