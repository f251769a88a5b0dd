using Bravatec.Stubs;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.LoadingOverlayControl))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>The native loading overlay (a spinner with a line of text) over the current page, shown on the screen as notes.</summary>
    public class LoadingOverlayControl : ILoadingOverlayControl
    {
        bool visible;

        public bool ShowOverlay()
        {
            visible = true;
            Screen.Note("loading overlay shown");
            return true;
        }

        public bool HideOverlay()
        {
            visible = false;
            Screen.Note("loading overlay hidden");
            return true;
        }

        public bool IsOverlayVisible() => visible;

        public bool ChangeOverlayText(string text)
        {
            if (visible)
                Screen.Note("loading overlay: " + text);
            return true;
        }
    }
}
