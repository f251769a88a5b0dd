using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>Base of the sign-in pages.</summary>
    public class LoginBase : ContentPage
    {
    }
}
