// Stand-in for Android.Gms.Common.Apis.GoogleApiClient (Xamarin.GooglePlayServices.Base): only named (imported with
// `using static`), never called.
namespace Android.Gms.Common.Apis
{
    public abstract class GoogleApiClient
    {
    }
}
