/*
 * Sends a new Firebase push token to Azure Notification Hubs and saves the result through the
 * local SettingsManager. When Android reports a token refresh, OnTokenRefresh reads the current
 * token and passes it to SendRegistrationToServer. That method registers the token under a tag
 * equal to the device ID, then stores the returned registration ID and the device ID as settings.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Firebase.Iid;
using Android.Util;
using Bravatec.Xamarin.Shell.Droid;
using Plugin.DeviceInfo;
using WindowsAzure.Messaging;
using Android.Runtime;
using Android.OS;
using AndroidX.Core.App;

namespace PrireLin.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        // Replaced on every registration, so it only holds the hub used for the latest token.
        NotificationHub hub;

        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "FCM token refreshed");
            SendRegistrationToServer(refreshedToken);
        }

        void SendRegistrationToServer(string token)
        {
            // Register with Notification Hubs
            hub = new NotificationHub(Constants.NotificationHubPath,
                                        Constants.ConnectionString, this);
            SettingsManager settingsmanager = new SettingsManager();
            try
            {
                // The only tag is the device ID, so the hub can target this one device by that ID.
                var tags = new List<string>() { CrossDeviceInfo.Current.Id };
                // Register is called on the service's own thread and blocks until the hub replies
                // or throws.
                var regID = hub.Register(token, tags.ToArray()).RegistrationId;
                Log.Debug(TAG, $"Successful registration of ID {regID}");
                settingsmanager.Save("regID", regID);
                // Saves the same device ID that was used as the tag, so stored settings match the
                // hub registration.
                settingsmanager.Save("UserToken", CrossDeviceInfo.Current.Id);
            }
            catch (System.Exception e)
            {
                settingsmanager.Save("regID", e.ToString());
            }
        }
    }
}
