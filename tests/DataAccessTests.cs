using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class DataAccessTests
    {
        public DataAccessTests() => AppHost.Init();

        [Fact]
        public async Task A_get_answer_is_parsed_into_the_result_type()
        {
            // Asks for the past year's news; PageSize=2 caps the page at two items, and at least
            // one is expected.
            var from = DateTime.Today.AddDays(-365).ToString("yyyy-MM-dd");
            var (result, news) = await new DataAccess().CallApiAsync<List<JObject>>(
                $"/v1/applanding/industrynews?ApplicationId=11&From={from}&To={DateTime.Today:yyyy-MM-dd}&Page=1&PageSize=2", RequestMethod.GET);

            Assert.True(result);
            Assert.InRange(news.Count, 1, 2);
        }

        [Fact]
        public async Task A_post_sends_its_payload()
        {
            var (result, files) = await new DataAccess().CallApiAsync<List<JObject>>(
                "/v1/applanding/AppResources", RequestMethod.POST, new[] { new { Filename = "Settings.json", Locations = new[] { "elsewhere", "default" } } });

            Assert.True(result);
            Assert.Equal("Settings.json", (string)files.Single()["Filename"]);
        }

        [Fact]
        public async Task An_unauthorised_answer_runs_the_logout_and_fails()
        {
            // An empty stored token makes the next call unauthorised.
            Xamarin.Forms.DependencyService.Get<ISettingsManager>().Save("ApiAuthToken", "");
            bool loggedOut = false;
            var (result, _) = await new DataAccess().CallApiAsync<JObject>("/v1/applogin/LoginInformation", RequestMethod.GET, logout: () => loggedOut = true);

            Assert.False(result);
            Assert.True(loggedOut);
        }

        [Fact]
        public void A_web_method_answer_reaches_its_callback()
        {
            var done = new TaskCompletionSource<StringResult>();
            var access = new DataAccess();
            access.GetData("Authenticate", new List<Param> { new Param("Username", "appv2publicfacing"), new Param("Password", "YOUR_API_PASSWORD") },
                r => done.SetResult(access.GetObject<StringResult>(r)));

            // Result blocks until the callback sets the task, so a callback that never runs would
            // leave the test waiting.
            Assert.False(string.IsNullOrEmpty(done.Task.Result.Value));
        }
    }
}
