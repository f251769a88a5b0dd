using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// Simple xamarin control that allows for an editor to have a dynamic height that grows as you type or load more text
    /// </summary>
    public class EditorAutoHeight : Editor
    {
        /// <summary>
        /// Constructor:
        /// </summary>
        public EditorAutoHeight()
        {
            // Each text change drops the cached size so the layout measures the editor again,
            // letting its height follow the content; without this the editor keeps its first
            // measured height.
            this.TextChanged += (sender, e) => { InvalidateMeasure(); };
        }
    }
}
