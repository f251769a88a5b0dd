using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Forms
{
    /// <summary>
    /// HTTP verb of an API call. Several spellings name the same verb, as the callers write them.
    /// POST comes first, so default(RequestMethod) posts.
    /// </summary>
    public enum RequestMethod
    {
        POST, Post, post,
        GET, Get,
        /// <summary>A GET whose answer is one object rather than a list.</summary>
        GetNoList,
        PUT, Put,
        DELETE, Delete,
        PATCH, Patch,
        /// <summary>A write that deactivates a record; sent as POST.</summary>
        SECURE,
        /// <summary>Removes a like; sent as DELETE.</summary>
        Unlike
    }

    /// <summary>
    /// One named argument of a stored procedure, MIRIVO query or web method. Type and Direction
    /// only describe it; the server reads it by name.
    /// </summary>
    public class Param
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string Type { get; set; }
        public string Direction { get; set; }

        public Param(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public Param(string name, string type, object value, string direction)
        {
            Name = name;
            Type = type;
            Value = value;
            Direction = direction;
        }
    }

    /// <summary>
    /// The app's client of the Bravatec API. REST calls go to {ApiUrl}{path}; the legacy callback
    /// calls post their parameters to {ApiUrl}/legacy/procedure|mirivo|webmethod/{name} and hand
    /// the finished request to the callback, from which GetList and GetObject read the answer (or
    /// rethrow its failure).
    /// </summary>
    public class DataAccess
    {
        /// <summary>The API base address, from BRAVATEC_API_URL.</summary>
        public static readonly string ApiUrl = (Environment.GetEnvironmentVariable("BRAVATEC_API_URL") ?? "http://127.0.0.1:5080").TrimEnd('/');

        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// While false, every call fails at once as if the device were offline.
        /// </summary>
        public bool hasNetwork { get; set; } = true;

        public async Task<(bool Result, T Response)> CallApiAsync<T>(string path, RequestMethod requestMethod, object payload = null, Action logout = null, bool throwExceptions = false)
        {
            try
            {
                string body = await SendAsync(path, requestMethod, JsonContent(payload), logout);
                // Items typed by an interface (Resultset.Items) name their class in "$type", as the campus configuration does.
                return (true, JsonConvert.DeserializeObject<T>(body, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto }));
            }
            catch (Exception) when (!throwExceptions)
            {
                return (false, default(T));
            }
        }

        public async Task<bool> CallApiNoContentAsync(string path, RequestMethod requestMethod, object payload = null, Action logout = null, bool throwExceptions = false)
        {
            try
            {
                await SendAsync(path, requestMethod, JsonContent(payload), logout);
                return true;
            }
            catch (Exception) when (!throwExceptions)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the API accepts the signed-in user, i.e. the account is set up for it.
        /// </summary>
        public async Task<bool> IsApiEnabled()
        {
            var (result, enabled) = await CallApiAsync<bool>("/v1/account/IsApiEnabled", RequestMethod.GET);
            return result && enabled;
        }

        /// <summary>
        /// Sends the bytes as one multipart form part with the given field name and file name;
        /// the answer body is returned as text.
        /// </summary>
        public async Task<(bool Result, string Response)> ApiUploadFile(string path, RequestMethod requestMethod, byte[] payload, string name, string filename, Action logout = null, bool throwExceptions = false)
        {
            try
            {
                var content = new MultipartFormDataContent();
                content.Add(new ByteArrayContent(payload), name, filename);
                return (true, await SendAsync(path, requestMethod, content, logout));
            }
            catch (Exception) when (!throwExceptions)
            {
                return (false, null);
            }
        }

        public void CallProcedure(string session, string name, List<Param> parameters, AsyncCallback callback)
        {
            CallLegacy("/legacy/procedure/" + name, session, parameters, callback);
        }

        public void CallMIRIVO(string session, string name, List<Param> parameters, AsyncCallback callback)
        {
            CallLegacy("/legacy/mirivo/" + name, session, parameters, callback);
        }

        public void GetData(string name, List<Param> parameters, AsyncCallback callback)
        {
            CallLegacy("/legacy/webmethod/" + name, null, parameters, callback);
        }

        /// <summary>
        /// The answer of a legacy call as a list: a JSON array, or with single true one object read
        /// as a one-item list; a byte list may also come as base64 text. page is not read (every
        /// caller passes none).
        /// </summary>
        public List<T> GetList<T>(IAsyncResult result, bool single = false, Page page = null)
        {
            JToken token = JToken.Parse(ResultText(result));
            if (token.Type == JTokenType.Null)
                return null;
            if (typeof(T) == typeof(byte) && token.Type == JTokenType.String)
                return Convert.FromBase64String((string)token).Cast<T>().ToList();
            if (single && token.Type == JTokenType.Object)
                return new List<T> { token.ToObject<T>() };
            return token.ToObject<List<T>>();
        }

        public T GetObject<T>(IAsyncResult result)
        {
            return JsonConvert.DeserializeObject<T>(ResultText(result));
        }

        /// <summary>
        /// Rethrows the failure of the call, so a fault reaches the callback's own error handling.
        /// </summary>
        private static string ResultText(IAsyncResult result)
        {
            return ((Task<string>)result).GetAwaiter().GetResult();
        }

        private void CallLegacy(string path, string session, List<Param> parameters, AsyncCallback callback)
        {
            var body = new JObject();
            foreach (var p in parameters ?? new List<Param>())
                body[p.Name] = p.Value == null ? JValue.CreateNull() : JToken.FromObject(p.Value);

            Task<string> call = SendAsync(path, RequestMethod.POST, new StringContent(body.ToString(), Encoding.UTF8, "application/json"), null, session);
            // The callback runs off the UI thread, as the callers expect.
            call.ContinueWith(t => callback?.Invoke(t), TaskScheduler.Default);
        }

        private static HttpContent JsonContent(object payload)
        {
            return payload == null ? null : new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Sends one request with the signed-in user's token and returns the answer body. A 401
        /// runs the logout action and throws with the message GenericFaultHandling treats as an
        /// expired session; any other answer outside 2xx throws too.
        /// </summary>
        private async Task<string> SendAsync(string path, RequestMethod requestMethod, HttpContent content, Action logout, string session = null)
        {
            if (!hasNetwork)
                throw new HttpRequestException("No network connection.");

            // Paths are written with and without their leading "/"; both are relative to the API base.
            var request = new HttpRequestMessage(Verb(requestMethod), ApiUrl + "/" + path.TrimStart('/')) { Content = content };
            string token = AuthToken();
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            if (!string.IsNullOrEmpty(session))
                request.Headers.Add("Session", session);

            using (var response = await Client.SendAsync(request).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    logout?.Invoke();
                    throw new HttpRequestException("Session has expired.");
                }
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The token the sign-in stored under "ApiAuthToken", which is kept encrypted with the
        /// device id; null when none is stored.
        /// </summary>
        private static string AuthToken()
        {
            var settings = DependencyService.Get<ISettingsManager>();
            string stored = settings?.Load("ApiAuthToken");
            if (string.IsNullOrEmpty(stored))
                return null;
            return settings.DecryptToken(stored, Plugin.DeviceInfo.CrossDeviceInfo.Current.Id);
        }

        private static HttpMethod Verb(RequestMethod requestMethod)
        {
            switch (requestMethod)
            {
                case RequestMethod.GET:
                case RequestMethod.Get:
                case RequestMethod.GetNoList:
                    return HttpMethod.Get;
                case RequestMethod.PUT:
                case RequestMethod.Put:
                    return HttpMethod.Put;
                case RequestMethod.DELETE:
                case RequestMethod.Delete:
                case RequestMethod.Unlike:
                    return HttpMethod.Delete;
                case RequestMethod.PATCH:
                case RequestMethod.Patch:
                    return new HttpMethod("PATCH");
                default:
                    return HttpMethod.Post;
            }
        }
    }
}
