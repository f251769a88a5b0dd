/*
 * Wraps a resources table row with display settings for a bookshelf list entry, exposing its
 * description as title text and a translated type description.
 */
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    public class BookshelfListViewItem : Bravatec.Core.Models.Sql.Tables.Resources
    {
        public DataManager DataManager { get; set; }

        public string IconUrl { get; set; }

        public string TitleText
        {
            get { return this.Description; }
        }

        /// <summary>
        /// Computed on each read: ResourceType is mapped through Bookshelf, then translated using
        /// whatever DataManager is assigned at that moment.
        /// </summary>
        public string DescriptionText
        {
            get { return HelperMethods.GetTranslationText(Bookshelf.GetResourceTypeDescription(this.ResourceType), this.DataManager); }
        }

        public Color TextColour { get; set; }

        public Color BackgroundColour { get; set; }

        public Color DividerColour { get; set; }

        public bool ShowIcon { get; set; }
    }
}
