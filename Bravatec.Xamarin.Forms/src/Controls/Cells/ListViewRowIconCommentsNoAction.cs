using System.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// The shared learning row without its approve and reject buttons: the item is shown, not
    /// acted on.
    /// </summary>
    public class ListViewRowIconCommentsNoAction : ListViewRowWithIconAndComments
    {
        public ListViewRowIconCommentsNoAction()
        {
            if (View is Grid row)
            {
                foreach (var actions in row.Children.OfType<StackLayout>().Where(s => s.Children.Count > 0 && s.Children.All(c => c is Button)).ToList())
                {
                    row.Children.Remove(actions);
                }
            }
        }
    }
}
