using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms.Menu
{
    /// <summary>
    /// Layout settings shared by the menu page (MenuData) and the sidebar (MenuSidebarData): an
    /// optional header and footer, each in its own row, a custom view and the grid spacing.
    /// </summary>
    public class MenuBaseData
    {
        public bool HasHeader { get; set; }
        public View Header { get; set; }
        public RowDefinition HeaderRow { get; set; }

        public bool HasFooter { get; set; }
        public View Footer { get; set; }
        public RowDefinition FooterRow { get; set; }

        public View View { get; set; }

        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
    }
}
