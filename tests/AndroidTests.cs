using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Bravatec.Xamarin.Droid;
using Firebase.Messaging;
using Xunit;

namespace Tests
{
    public class AndroidTests
    {
        public AndroidTests() => AppHost.Init();

        [Fact]
        public void A_token_encrypted_with_the_device_id_decrypts_with_it_and_not_with_another()
        {
            // A token sealed under one device id must open only with that id. ThrowsAny accepts
            // any CryptographicException subtype raised for the other id.
            string sealedToken = SecurePassword.Encrypt("token-123", "device-a");

            Assert.NotEqual("token-123", sealedToken);
            Assert.Equal("token-123", SecurePassword.Decrypt(sealedToken, "device-a"));
            Assert.ThrowsAny<CryptographicException>(() => SecurePassword.Decrypt(sealedToken, "device-b"));
        }

        [Fact]
        public void A_saved_setting_is_loaded_by_a_new_settings_manager()
        {
            new PrireLin.Droid.SettingsManager().Save("UserToken", "abc");

            Assert.Equal("abc", new PrireLin.Droid.SettingsManager().Load("UserToken"));
            // A key that was never saved loads as an empty string, not null.
            Assert.Equal("", new PrireLin.Droid.SettingsManager().Load("NeverSaved"));
        }

        [Fact]
        public void A_data_only_push_message_shows_a_notification_with_its_first_value()
        {
            var screen = new StringWriter();
            var console = Console.Out;
            // The test sees the notification only through console output, so output is captured
            // here. The finally restores the real writer even if OnMessageReceived throws.
            Console.SetOut(screen);
            try
            {
                new PrireLin.Droid.MyFirebaseMessagingService().OnMessageReceived(
                    new RemoteMessage("hub", new Dictionary<string, string> { ["message"] = "Your course starts tomorrow" }, null, null));
            }
            finally
            {
                Console.SetOut(console);
            }

            // The message has no notification part, so the expected line uses the "message" value
            // as both the title and the text.
            Assert.Contains("notification: Your course starts tomorrow: Your course starts tomorrow", screen.ToString());
        }
    }
}
