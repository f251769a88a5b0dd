using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A button whose text wraps onto several lines (the platform renderer keys on this type).
    /// </summary>
    public class WrapButton : Button
    {
    }
}
