// Stands in for Xam.Plugins.DownloadManager: a real HTTP download (HttpClient) to the path the
// caller names, else to the device's download folder, reporting status and bytes as it goes.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    /// <summary>
    /// Start copies the file over HTTP on a task that nobody tracks, where the library hands the
    /// download to Android's download service. The download ends with the process, and nothing here
    /// can abort it. The file's properties change, and PropertyChanged fires, on that task's thread
    /// rather than the caller's.
    /// </summary>
    public static class CrossDownloadManager
    {
        public static IDownloadManager Current { get; } = new DownloadManagerImplementation();
    }

    class DownloadManagerImplementation : IDownloadManager
    {
        static readonly HttpClient http = new HttpClient();

        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        public IDownloadFile CreateDownloadFile(string url) => new DownloadFile(url);

        public void Start(IDownloadFile file)
        {
            var path = PathNameForDownloadedFile?.Invoke(file) ?? Path.Combine(Bravatec.Stubs.Device.DownloadFolder, Path.GetFileName(new Uri(file.Url).LocalPath));
            _ = Download((DownloadFile)file, path);
        }

        static async Task Download(DownloadFile file, string path)
        {
            file.Status = DownloadFileStatus.PENDING;
            try
            {
                using (var response = await http.GetAsync(file.Url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        file.StatusDetails = "Error.HttpCode: " + (int)response.StatusCode;
                        file.Status = DownloadFileStatus.FAILED;
                        return;
                    }
                    // A response without Content-Length leaves TotalBytesExpected at 0, so
                    // progress cannot be worked out from it.
                    file.TotalBytesExpected = response.Content.Headers.ContentLength ?? 0;
                    file.Status = DownloadFileStatus.RUNNING;
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    using (var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (var target = File.Create(path))
                    {
                        var buffer = new byte[81920];
                        int read;
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                        {
                            await target.WriteAsync(buffer, 0, read).ConfigureAwait(false);
                            file.TotalBytesWritten += read;
                        }
                    }
                }
                file.Status = DownloadFileStatus.COMPLETED;
            }
            catch (Exception e)
            {
                file.StatusDetails = e.Message;
                file.Status = DownloadFileStatus.FAILED;
            }
        }
    }

    class DownloadFile : IDownloadFile
    {
        DownloadFileStatus status;
        string statusDetails;
        float expected, written;

        public DownloadFile(string url) => Url = url;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Url { get; }
        public DownloadFileStatus Status { get => status; set => Set(ref status, value); }
        public string StatusDetails { get => statusDetails; set => Set(ref statusDetails, value); }
        public float TotalBytesExpected { get => expected; set => Set(ref expected, value); }
        public float TotalBytesWritten { get => written; set => Set(ref written, value); }

        void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus { INITIALIZED, PENDING, RUNNING, PAUSED, COMPLETED, CANCELED, FAILED }

    public interface IDownloadFile : INotifyPropertyChanged
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
        string StatusDetails { get; }
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }
    }

    public interface IDownloadManager
    {
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }
        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file);
    }

    /// <summary>Named by an alias in the app; nothing uses it.</summary>
    public enum TaskStatus { }
}

// A namespace the app imports without using anything from it.
namespace Plugin.DownloadManager.Interfaces { internal static class Imported { } }
