/*
 * Two input shapes for widgets: a generic record keyed by table and id, and a URL to launch.
 */
using System.Collections.Generic;

namespace Bravatec.Xamarin.Shell.Controls.Widgets
{
    public class Generic_Input
    {
        public List<long> Parent_Id_List { get; set; }
        public List<int> Key_Id_List { get; set; }
        public string Value { get; set; }
        public int Table_Id { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from false.
        /// </summary>
        public bool? IncludeParent { get; set; }
    }

    public class LaunchURL
    {
        public string Url { get; set; }
    }
}
