using System.Linq;
using Bravatec.Xamarin.Forms.Menu;
using HtmlAgilityPack;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls
{
    /// <summary>
    /// Shows an image post's picture full page, under its title. The picture is the first image
    /// in the post's HTML content.
    /// </summary>
    public class GenericImageLongPress : MenuContainerPage
    {
        public GenericImageLongPress(DataManager dataManager, string title, string htmlContent) : base(false)
        {
            Title = title;
            BackgroundColor = Color.Black;

            var doc = new HtmlDocument();
            doc.LoadHtml(htmlContent ?? "");
            string src = doc.DocumentNode.Descendants("img").Select(i => i.GetAttributeValue("src", null)).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));

            Content = new Image
            {
                Source = src == null ? null : ImageSource.FromUri(new System.Uri(src)),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
        }
    }
}
