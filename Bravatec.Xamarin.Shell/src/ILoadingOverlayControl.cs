/*
 * Contract for showing, hiding, querying and retitling a loading overlay, each returning a bool.
 */
namespace Bravatec.Xamarin.Shell
{
    public interface ILoadingOverlayControl
    {
        bool ShowOverlay();
        bool HideOverlay();
        bool IsOverlayVisible();
        bool ChangeOverlayText(string text);
    }
}
