using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// Tells the user how to get a video of their own into the videos library: it is posted
    /// through Social Learning, which the button opens.
    /// </summary>
    public class HowToVideoUpload : MenuContainerPage
    {
        public HowToVideoUpload(DataManager dataManager) : base(false)
        {
            Title = "Upload Video";
            BackgroundColor = dataManager.Options.PageBackground;

            var btn_Post = new Button { Text = "Go to Social Learning", BackgroundColor = dataManager.Options.ButtonBackground, TextColor = dataManager.Options.ButtonText };
            btn_Post.Clicked += (sender, e) => Navigation.PushAsync(new SocialLearning(dataManager));

            Content = new StackLayout
            {
                Padding = 20,
                Spacing = 15,
                Children =
                {
                    new Label { Text = "Record or choose a video on your device, and post it in Social Learning with a title and a category. Once it has been approved it can be added to the videos library.", TextColor = dataManager.Options.DarkText },
                    btn_Post
                }
            };
        }
    }
}
