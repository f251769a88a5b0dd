using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Runs a launched course in a web view; the caller sets the course address on wv_WebView.
    /// The navigation container refreshes the courses page when this page is closed.
    /// </summary>
    public class CourseViewer : MenuContainerPage
    {
        public WebView wv_WebView { get; } = new WebView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

        public CourseViewer(DataManager dataManager, string title) : base(false)
        {
            Title = title;
            BackgroundColor = dataManager.Options.PageBackground;
            Content = wv_WebView;
        }
    }
}
