namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>
    /// The Azure Notification Hub the devices register their push tokens with. Its endpoint is the
    /// API address (DataAccess.ApiUrl), where the server answers the hub's registrations.
    /// </summary>
    public static class Constants
    {
        public const string NotificationHubPath = "bravatec-notifications";

        public static string ConnectionString => "Endpoint=" + Bravatec.Xamarin.Forms.DataAccess.ApiUrl + "/;SharedAccessKeyName=DefaultListenSharedAccessSignature";
    }
}
