// Stand-in for WindowsAzure.Messaging.NotificationHub (Xamarin.Azure.NotificationHubs.Android): registers the device's
// token with the hub named by the connection string's Endpoint (here the server stand-in): POST {Endpoint}/v1/notifications/register
// with {"HubPath", "Handle", "Tags"}, answered with {"RegistrationId"}.
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace WindowsAzure.Messaging
{
    public class Registration
    {
        public string RegistrationId { get; set; }
    }

    public class NotificationHub
    {
        static readonly HttpClient Client = new HttpClient();
        readonly string path;
        readonly string endpoint;

        public NotificationHub(string notificationHubPath, string connectionString, Android.Content.Context context)
        {
            path = notificationHubPath;
            endpoint = connectionString.Split(';').Select(p => p.Split('=', 2)).First(p => p[0].Trim() == "Endpoint")[1].Trim().TrimEnd('/');
        }

        /// <summary>Throws when the hub refuses the registration, as the real client does.</summary>
        public Registration Register(string pnsHandle, params string[] tags)
        {
            var body = JsonSerializer.Serialize(new { HubPath = path, Handle = pnsHandle, Tags = tags });
            var request = new HttpRequestMessage(HttpMethod.Post, endpoint + "/v1/notifications/register")
            {
                Content = new StringContent(body, System.Text.Encoding.UTF8, "application/json"),
            };
            using var response = Client.Send(request);
            response.EnsureSuccessStatusCode();
            return JsonSerializer.Deserialize<Registration>(response.Content.ReadAsStream(), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
    }
}
