/*
 * Opens a bookshelf resource the user picked and handles the not-applicable checkbox on the
 * current authorisation. OpenBookshelfItem works in three steps. In employee view it first records
 * the view on the server and in the local list. It then picks a viewer from the resource type and
 * platform. Last, it recomputes whether every configured resource was viewed and ticks that
 * resource's row. NAToggled refuses the change once a final sign-off is dated; otherwise it calls
 * the mark or unmark endpoint, updates the local assignment and activity list, and redraws. The
 * methods share state on the page: dataManager, r_ClickedResource, l_ResourcesConfig,
 * l_DrawnAuthorisationsList, currentAuthAssign and l_AuthActivities.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using System.Threading.Tasks;
using Plugin.Permissions;
using Xamarin.Essentials;
using Bravatec.Xamarin.Forms.Menu;

namespace Bravatec.Xamarin.Shell
{
    public partial class AuthV2Single : MenuContainerPage
	{
        #region Methods
        /// <summary>
        /// Needs r_ClickedResource to already hold the clicked resource. Its ResourceType picks the
        /// viewer and its ResourceId finds the row to tick. The parameters give the id sent to the
        /// server, the address and the page title.
        /// </summary>
        async void OpenBookshelfItem(int ResourceId, string Url, string Description)
        {
            if (b_EmployeeView)
            {
                // Waits synchronously on the MarkResource POST, so the server call finishes before
                // the local list and label change; the returned bool is not read.
                var ok = Task.Run(async () =>
                {
                    return await dataManager.api.CallApiAsync<bool>($"/v1/bookshelf/MarkResource?Id={ResourceId}&MultiuserId={dataManager.MultiUser.MultiUserId}", RequestMethod.POST);
                }).Result;

                // Adds the id only once, so reopening the same resource puts no duplicate in the
                // viewed list that is counted further down.
                if (dataManager.l_ResourceIdsViewed.Count(c => c.ResourceId == ResourceId) == 0)
                {
                    dataManager.l_ResourceIdsViewed.Add(new GetMultiUserResourcesViewedResult() { ResourceId = ResourceId });
                    // Only the first move from "Not Started" restyles the status label and its two
                    // box views; any other status text is left as it is.
                    if (lbl_Status.Text == "Not Started")
                    {
                        lbl_Status.Text = "Started";
                        lbl_Status.TextColor = Color.FromHex("B5B5B5");
                        bv_Inner.Color = Color.FromHex("FFFFFF");
                        bv_Outer.Color = Color.FromHex("B5B5B5");
                    }
                }
            }

            ContentPage cp_ResourceViewer;
            // Image resources, on any platform, get an in-app page whose HTML scales the image to
            // the page width.
            if (r_ClickedResource.ResourceType == "Image")
            {
                cp_ResourceViewer = new ContentPage() { Title = Description, BackgroundColor = dataManager.Options.PageBackground };
                var wv = new CustomWKWebView { BackgroundColor = dataManager.Options.PageBackground };
                // The page is pushed before the web view gets its source and becomes the page
                // content.
                await this.Navigation.PushAsync(cp_ResourceViewer);
                string html = "<html><head><style type=\"text/css\"> html,body { margin:0; padding:0; background: #FFFFFF; color: #242424; font-size:13px; font-family: Verdana, Geneva, sans-serif; } </style></head><body><div style=\"width:100%;text-align:center;\"><img style=\"width:100%;\" src=\"" + Url.GetUrl() + "\" /></div></body></html>";
                wv.Source = new HtmlWebViewSource() { Html = html };
                cp_ResourceViewer.Content = wv;
            }
            else if (Device.RuntimePlatform == "Android" && r_ClickedResource.ResourceType != "Video")
            {
                // On Android, non-image and non-video resources leave the app: PDFs go through the
                // device service, and any other type goes to the system through OpenUri.
                if (Url.GetFileType() == FileType.Pdf)
                {
                    var idevice = DependencyService.Get<IDevice>();
                    if (idevice != null)
                    {
                        // If OldAPILevel is true, storage permission is checked on the main
                        // thread, and the document is handed to IntentDocument with IntentHandler.
                        // Otherwise the link opens in a new page with spaces encoded; for example
                        // "a b.pdf" becomes "a%20b.pdf".
                        if (idevice.OldAPILevel())
                        {
                            try
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                                    if (storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                                    {
                                        await DisplayAlert("Allow Access", "Go to Settings and allow access to Storage permission in order to download files", "OK");
                                    }
                                    else
                                    {
                                        DependencyService.Get<IDevice>().IntentDocument(ResourceId, Url, IntentHandler, r_ClickedResource.ResourceType);
                                    }
                                });
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            HelperMethods.OpenLinkInNewPage(Url.EncodeNonAsciiCharacters().Replace(" ", "%20"));
                        }
                    }
                    else
                    {
                        // Without a registered IDevice service, the raw Url is opened. A relative
                        // or malformed Url makes the Uri constructor throw UriFormatException.
                        Device.OpenUri(new Uri(Url, UriKind.Absolute));
                    }
                }
                else
                {
                    Device.OpenUri(new Uri(Url, UriKind.Absolute));
                }
            }
            else
            {
                cp_ResourceViewer = new ContentPage() { Title = Description, BackgroundColor = dataManager.Options.PageBackground };
                // Android reaches this branch only for Video resources, since other Android types
                // were handled above. They are opened externally through Launcher using the GetUrl
                // form.
                if (Device.RuntimePlatform == "Android")
                {
                    Device.BeginInvokeOnMainThread(() =>
                        Launcher.TryOpenAsync(new Uri(Url.GetUrl())));
                }
                else
                {
                    // The type is lower-cased so "PDF" or "Docx" also match. The user's answer
                    // then chooses an in-app read-only WebView or the external browser.
                    if ((new string[] { "pdf", "doc", "xls", "xlsx", "docx" }).ToArray().Contains(r_ClickedResource.ResourceType.ToLower()))
                    {
                        // DisplayAlert returns true for the accept button, "Read only".
                        if (await this.DisplayAlert("View Document", "How do wish to view this document?", "Read only", "In browser (downloadable)"))
                        {
                            var wv = new WebView { BackgroundColor = dataManager.Options.PageBackground };
                            cp_ResourceViewer.Content = wv;
                            await this.Navigation.PushAsync(cp_ResourceViewer);
                            wv.Source = Url.GetUrl();
                        }
                        else
                        {
                            // Opening externally uses the encoded original Url, not GetUrl, with
                            // spaces changed to %20.
                            var newUrl = Url.EncodeNonAsciiCharacters();
                            newUrl = newUrl.Replace(" ", "%20");
                            Device.BeginInvokeOnMainThread(() =>
                                Launcher.TryOpenAsync(new Uri(newUrl, UriKind.Absolute)));
                        }
                    }
                    else
                    {
                        var wv = new WebView { BackgroundColor = dataManager.Options.PageBackground };
                        cp_ResourceViewer.Content = wv;
                        await this.Navigation.PushAsync(cp_ResourceViewer);
                        wv.Source = Url.GetUrl();
                    }
                }
            }

            // Counts viewed entries whose id is among the configured ids and compares that with
            // the config count. For example, config ids 3, 5, 7 and viewed ids 3, 5, 9 give 2
            // against 3, so the result is false.
            b_AllResourcesViewed = dataManager.l_ResourceIdsViewed.Where(t => t.ResourceId.In(l_ResourcesConfig.Select(s => (int)s.ResourceId).ToArray())).Count() == l_ResourcesConfig.Count();
            // Resource rows are Grids whose ClassId holds the resource id as a string.
            var gr_ResourceContainer = sl_Resources.Children.FirstOrDefault(t => t is Grid && t.ClassId == r_ClickedResource.ResourceId.ToString()) as Grid;
            // A White background marks a row that already has its tick, so reopening the resource
            // does not add a second tick image.
            if (b_EmployeeView && gr_ResourceContainer != null && gr_ResourceContainer.BackgroundColor != Color.White)
            {
                gr_ResourceContainer.BackgroundColor = Color.White;
                // The tick goes into column 2, row 0 of the row's grid.
                gr_ResourceContainer.Children.Add(new CachedImageExtended() { Source = ImageSource.FromResource("Bravatec.Xamarin.Shell.Images.Tick.png"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Margin = new Thickness(5, 5), DownsampleToViewSize = true, HeightRequest = 15, WidthRequest = 15 }, 2, 0);
            }
        }
        /// <summary>
        /// Callback for asynchronous data access. The value read from the result is discarded, and
        /// any exception is logged to App Center on a background task without blocking the caller.
        /// </summary>
        public void MarkResourceViewedCompleted(IAsyncResult result)
        {
            try
            {
                dataManager.DataAccess.GetObject<StringResult>(result);
            }
            catch (Exception ex)
            {
                Task.Run(async () =>
                {
                    await DataManager.LogExceptionToAppCenter(ex);
                });
            }
        }

        void NAToggled(Object sender, EventArgs e)
        {
            // Assumes the sender is a Checkbox placed directly in a Grid; otherwise the casts
            // throw InvalidCastException.
            var cb_NA = (Checkbox)sender;
            var gr_AuthContainer = (Grid)cb_NA.Parent;

            // If any drawn authorisation in the current group has Allowcomments equal to 99 and a
            // SelfAuthDate, the change is refused and the box is flipped back; the alert is not
            // awaited.
            if (l_DrawnAuthorisationsList.Count(t => t.AuthorisationGroupID == currentAuthAssign.AuthorisationGroupID && (t.Allowcomments.HasValue ? t.Allowcomments.Value == 99 : false) && t.SelfAuthDate.HasValue) > 0)
            {
                Application.Current.MainPage.DisplayAlert("Unable to Change", "The final sign off has been signed off", "OK");
                cb_NA.IsChecked = !cb_NA.IsChecked;
                return;
            }
            else
            {
                if (cb_NA.IsChecked)
                {
                    // Marking N/A first clears self-authorisation. FireCheckChange makes the
                    // switch's handlers run for this programmatic change.
                    if (sw_SelfAuth.IsChecked)
                    {
                        sw_SelfAuth.IsChecked = false;
                        sw_SelfAuth.FireCheckChange();
                    }
                    // Blocks on the PUT, so the server is updated before
                    // SelfAuthorisationCompleted runs.
                    var ok = Task.Run(async () =>
                    {
                        return await dataManager.api.CallApiAsync<bool>($"/v1/authorisations/MarkAsNA?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}", RequestMethod.PUT);
                    }).Result;
                    SelfAuthorisationCompleted();
                }
                else
                {
                    var ok = Task.Run(async () =>
                    {
                        return await dataManager.api.CallApiAsync<bool>($"/v1/authorisations/UnMarkAsNA?AuthorisationAssignId={Convert.ToInt32(currentAuthAssign.AuthorisationAssignId)}", RequestMethod.PUT);
                    }).Result;
                    SelfAuthorisationCompleted();
                }

                // The local assignment is updated after the server call, so the activity view can
                // be redrawn without refetching.
                var au_Assign = l_DrawnAuthorisationsList.FirstOrDefault(f => f.AuthorisationAssignId == currentAuthAssign.AuthorisationAssignId);
                if (au_Assign != null)
                {
                    if (cb_NA.IsChecked)
                    {
                        au_Assign.SelfAuthDate = null;
                        au_Assign.NA = 1;
                        au_Assign.NADate = DateTime.Now;
                        // Only one authorisation entry is kept in l_AuthActivities, because
                        // existing ones are removed before the new one is added.
                        l_AuthActivities.RemoveAll(t => t.Type == EntryType.Authorisation);
                        // Missing name parts become empty. For example, Firstname "Ann" with
                        // Surname null gives the name "Ann " and the initials "A".
                        string sName = (dataManager.MultiUser.Firstname != null ? dataManager.MultiUser.Firstname : "") + " " + (dataManager.MultiUser.Surname != null ? dataManager.MultiUser.Surname : "");
                        string sInitials = (!string.IsNullOrEmpty(dataManager.MultiUser.Firstname) ? dataManager.MultiUser.Firstname.Substring(0, 1) : "") + (!string.IsNullOrEmpty(dataManager.MultiUser.Surname) ? dataManager.MultiUser.Surname.Substring(0, 1) : "");
                        l_AuthActivities.Add(new AuthActivity()
                        {
                            EntryDate = au_Assign.NADate.HasValue ? au_Assign.NADate.Value : DateTime.Now,
                            Type = EntryType.Authorisation,
                            EntryContent = au_Assign.MultiUserId.ToString(),
                            BGColour = Color.FromHex("ECECF0"),
                            HeaderColour = Color.FromHex("3F3D56"),
                            EntryHeading = $"{sName} marked as not applicable",
                            EntryInitials = sInitials
                        });
                    }
                    else
                    {
                        // Unmarking leaves no authorisation entry. NA goes to 0 while NADate keeps
                        // its value.
                        l_AuthActivities.RemoveAll(t => t.Type == EntryType.Authorisation);
                        au_Assign.NA = 0;
                    }

                    // Redraws only when the assignment was found in l_DrawnAuthorisationsList.
                    DrawActivity();
                }
            }
        }
        #endregion
    }
}
