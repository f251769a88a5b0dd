using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// An entry drawn without the platform's underline or border (the platform renderer keys on
    /// this type).
    /// </summary>
    public class BorderlessEntry : Entry
    {
    }
}
