using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Base of the form pages. With EnableBackButtonOverride the back button comes to
    /// OnBackButtonPressed; while ShowHint is set (the form has been touched) back first asks
    /// HintText and leaves only on "Yes".
    /// </summary>
    public class CorePage : ContentPage
    {
        public bool EnableBackButtonOverride { get; set; }
        public bool ShowHint { get; set; }
        public string HintText { get; set; }

        protected override bool OnBackButtonPressed()
        {
            if (!EnableBackButtonOverride || !ShowHint)
            {
                return base.OnBackButtonPressed();
            }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("Warning", HintText, "Yes", "No"))
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }
    }
}
