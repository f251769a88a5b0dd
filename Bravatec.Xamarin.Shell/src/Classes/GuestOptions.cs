using System;

namespace Bravatec.Xamarin.Shell.Classes
{
    /// <summary>
    /// The options a guest of the sample app runs with: the default options, signing in again
    /// through the given login page type.
    /// </summary>
    public class GuestOptions : Options
    {
        public GuestOptions(Type loginPageType)
        {
            LoginPageType = loginPageType;
        }
    }
}
