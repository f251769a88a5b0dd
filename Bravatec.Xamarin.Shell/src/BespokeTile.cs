/*
 * Configurable tile: title, description, icons, sidebar visibility and ordering, plus an attached
 * action made of type, action and URL strings.
 */
namespace Bravatec.Xamarin.Shell
{
    public class BespokeTile
    {
        public string Title { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string Description { get; set; } = "";
        public string ImageIcon { get; set; }
        public string SideBarIcon { get; set; }
        public int IndexOrder { get; set; } = -1;
        public bool ShowOnSideBar { get; set; }
        public ActionTypes actionType { get; set; }
    }

    public class ActionTypes
    {
        public string Type { get; set; }
        public string Action { get; set; }
        public string Url { get; set; }
    }
}
