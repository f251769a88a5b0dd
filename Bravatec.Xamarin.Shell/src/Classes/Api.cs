/*
 * Forwards API calls to a DataAccess instance: the one owned by a supplied DataManager, or a new
 * one when none is given. The constructor fixes both the DataAccess and a default logout action
 * once. Each call method then passes its arguments straight through, putting the stored logout in
 * place of a null one. The synchronous CallApi runs the async call on the thread pool and blocks
 * until it has the result.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Shell.Menu;
using System;
using System.Threading.Tasks;

namespace Bravatec.Xamarin.Shell.Classes
{
    public class Api
    {
        private readonly DataManager DataManager;
        private readonly DataAccess DataAccess;
        private readonly Action Logout;

        public Api(
            DataManager dataManager = null,
            Action LogoutMethod = null
            )
        {
            DataManager = dataManager;
            DataAccess = dataManager?.DataAccess ?? new DataAccess();
            // The default lambda reads the DataManager field only when it is invoked, not when the
            // Api is constructed, and passes false to BaseMenuData.Logout.
            Logout = LogoutMethod ?? (() => BaseMenuData.Logout(DataManager.Options, false));
        }

        public Task<(bool Result, T Response)> CallApiAsync<T>(
            string path,
            RequestMethod requestMethod = RequestMethod.GET,
            object payload = null,
            Action logout = null,
            bool throwExceptions = false)
        {
            return DataAccess.CallApiAsync<T>(path, requestMethod, payload, logout ?? Logout, throwExceptions);
        }

        /// <summary>
        /// The same call made synchronously, for callers already on a worker thread.
        /// </summary>
        public (bool Result, T Response) CallApi<T>(string path, RequestMethod requestMethod = RequestMethod.GET, object payload = null)
        {
            // Blocks the calling thread until the call finishes, and uses the stored logout with
            // throwExceptions left false. Any exception surfaces from Result wrapped in an
            // AggregateException.
            return Task.Run(() => CallApiAsync<T>(path, requestMethod, payload)).Result;
        }

        public Task<bool> CallApiNoContentAsync(
            string path,
            RequestMethod requestMethod,
            object payload = null,
            Action logout = null,
            bool throwExceptions = false)
        {
            return DataAccess.CallApiNoContentAsync(path, requestMethod, payload, logout ?? Logout, throwExceptions);
        }

        public Task<bool> IsApiEnabled()
        {
            return DataAccess.IsApiEnabled();
        }

        public Task<(bool Result, string Response)> UploadFile(
            string path,
            RequestMethod requestMethod,
            byte[] payload,
            string name,
            string filename,
            Action logout = null,
            bool throwExceptions = false)
        {
            return DataAccess.ApiUploadFile(path, requestMethod, payload, name, filename, logout ?? Logout, throwExceptions);
        }
    }
}
