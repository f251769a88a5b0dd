/*
 * Lists either the evidence links passed in or the resources configured for an authorisation as
 * buttons, and opens the chosen one in a web view page. In resource mode each button first posts
 * MarkResource for the resource and the current multi user, then adds the id to
 * dm.l_ResourceIdsViewed unless it is already there. Both modes end in Open, which hands the id to
 * GetAzureStorageUrlAsync with a callback that pushes a page showing the url it receives.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// The resources linked to an authorisation (v1), or with b_Evidence the evidence uploaded for
    /// it. Opening a resource records it as viewed, which the sign-off checks require.
    /// </summary>
    public class AuthorisationsResources : MenuContainerPage
    {
        readonly DataManager dm;

        public AuthorisationsResources(DataManager dataManager, AuthorisationsAssign_View aav, List<GenericLink> l_Evidence = null, bool b_Evidence = false) : base(false)
        {
            dm = dataManager;
            Title = b_Evidence ? "Evidence" : "Resources";
            BackgroundColor = dm.Options.PageBackground;
            var sl_Items = new StackLayout { Padding = 10 };
            if (b_Evidence)
            {
                foreach (var gl in l_Evidence)
                    sl_Items.Children.Add(ItemButton(gl.Link_Description ?? "Evidence", () => Open(gl.Link_Id)));
            }
            else
            {
                // A resource is a config row whose Parent_Id is this authorisation's id; its Value
                // holds the resource id as text, and a row whose Value does not parse as an int
                // gets no button.
                foreach (var gc in dm.l_MultiAuthResourceConfig.Where(w => w.Parent_Id == aav.AuthorisationId))
                    if (int.TryParse(gc.Value, out int i_ResourceId))
                        sl_Items.Children.Add(ItemButton(gc.Description ?? "Resource", async () =>
                        {
                            await dm.api.CallApiAsync<bool>($"/v1/bookshelf/MarkResource?Id={i_ResourceId}&MultiuserId={dm.MultiUser.MultiUserId}", RequestMethod.POST);
                            // The cached viewed list is updated by hand and holds each id once, so
                            // code reading it sees the view without fetching the list again.
                            if (!dm.l_ResourceIdsViewed.Any(c => c.ResourceId == i_ResourceId))
                                dm.l_ResourceIdsViewed.Add(new GetMultiUserResourcesViewedResult { ResourceId = i_ResourceId });
                            await Open(i_ResourceId);
                        }));
            }
            Content = new ScrollView { Content = sl_Items };
        }

        Button ItemButton(string text, System.Func<Task> open)
        {
            var btn = new Button { Text = text, TextColor = dm.Options.ButtonText, BackgroundColor = dm.Options.ButtonBackground, FontFamily = dm.Options.TextFamily };
            // The handler awaits whatever action it was given, so the evidence opener and the
            // mark-then-open sequence share one button shape.
            btn.Clicked += async (s, e) => await open();
            return btn;
        }

        /// <summary>
        /// The push goes through BeginInvokeOnMainThread because the thread the callback runs on is
        /// not known here; the pushed page reuses this page's title.
        /// </summary>
        Task Open(int id) => dm.MultiUser.GetAzureStorageUrlAsync(id, this, url =>
            Device.BeginInvokeOnMainThread(() => Navigation.PushAsync(new ContentPage { Title = Title, Content = new WebView { Source = url } })));
    }
}
