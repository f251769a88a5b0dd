/*
 * Starts file downloads through the cross-platform download manager plugin and passes their
 * progress and status changes on to one public event. IntializeDownload checks its input, then
 * creates and starts a download file on a worker thread and records the title for that file.
 * HandleDownloadCallback filters the file's property changes, and before announcing completion it
 * hands the finished file's path to the device's LinkVideoToPhotos. The most recent title is also
 * kept in shared state as a fallback for building that path. GetDownloadSize is separate: it reads
 * a URL's Content-Length header and reports the size in megabytes.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading.Tasks;
using PCLStorage;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{
    public class DownloadManager
    {
        public bool DownloadInProgress = false;

        DataManager DataManager;
        IDownloadFile File;
        string _videoTitle;
        /// <summary>
        /// Maps each started file to its own title, so that completion builds the path for that
        /// file rather than for whichever title was set last. Entries are removed when their file
        /// completes.
        /// </summary>
        readonly ConcurrentDictionary<IDownloadFile, string> _fileTitles = new ConcurrentDictionary<IDownloadFile, string>();

        public EventHandler<PropertyChangedEventArgs> DownloadPropertyChangedEvent;

        public void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            DownloadPropertyChangedEvent?.Invoke(sender, args);
        }

        static Bravatec.Xamarin.Forms.IDevice _device;

        /// <summary>
        /// Resolved from DependencyService on first use and cached in a static field that all
        /// instances share.
        /// </summary>
        public static Bravatec.Xamarin.Forms.IDevice IDevice => _device ?? (_device = global::Xamarin.Forms.DependencyService.Get<Bravatec.Xamarin.Forms.IDevice>());

        /// <summary>
        /// Blocks on the asynchronous folder lookup through .Result every time it is read.
        /// </summary>
        IFolder fileDownloadFolder => FileSystem.Current.GetFolderFromPathAsync(IDevice.GetLocalGalleryPath()).Result;

        /// <summary>
        /// Uses the last title passed in, with spaces removed. For example, "My Clip" becomes
        /// "MyClip" inside the gallery folder.
        /// </summary>
        string filePath => System.IO.Path.Combine(fileDownloadFolder.Path, _videoTitle.Replace(" ", string.Empty));

        IDownloadManager _downloadManager => CrossDownloadManager.Current;

        public async void IntializeDownload(string url, string videoTitle)
        {
            // A missing URL or title shows an alert and starts nothing.
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(videoTitle))
            {
                await global::Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Warning", "The file URL or FileName was null process cannot continue", "OK");
                return;
            }

            _videoTitle = videoTitle;

            await Task.Run(() =>
            {
                File = _downloadManager.CreateDownloadFile(url);
                _fileTitles[File] = videoTitle;

                // Detaching before attaching keeps the handler from being subscribed twice to the
                // same file object.
                File.PropertyChanged -= HandleDownloadCallback;
                File.PropertyChanged += HandleDownloadCallback;
                _downloadManager.Start(File);
            });
        }

        /// <summary>
        /// Only Status changes into the four listed states and changes to the byte counts reach
        /// subscribers. Every other property name is dropped.
        /// </summary>
        async void HandleDownloadCallback(object sender, PropertyChangedEventArgs e)
        {
            var file = (IDownloadFile)sender;
            if (e.PropertyName == "Status")
            {
                switch (file.Status)
                {
                    case DownloadFileStatus.RUNNING:
                        DownloadPropertyChangedEvent?.Invoke(sender, e);
                        break;
                    case DownloadFileStatus.COMPLETED:
                        // The gallery link is made before subscribers hear of completion, using
                        // the path built from the title this file was started with.
                        DependencyService.Get<Bravatec.Xamarin.Forms.IDevice>().LinkVideoToPhotos(_fileTitles.TryRemove(file, out var fileTitle) ? System.IO.Path.Combine(fileDownloadFolder.Path, fileTitle.Replace(" ", string.Empty)) : filePath);
                        DownloadPropertyChangedEvent?.Invoke(sender, e);
                        break;
                    case DownloadFileStatus.FAILED:
                        DownloadPropertyChangedEvent?.Invoke(sender, e);
                        break;
                    case DownloadFileStatus.CANCELED:
                        DownloadPropertyChangedEvent?.Invoke(sender, e);
                        break;
                }
            }

            if (e.PropertyName == "TotalBytesWritten" || e.PropertyName == "TotalBytesExpected")
            {
                DownloadPropertyChangedEvent?.Invoke(sender, e);
            }
        }


        public async Task<string> GetDownloadSize(string url)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                // ResponseHeadersRead returns as soon as the headers arrive, so the body is never
                // downloaded.
                using (var httpResponse = await client.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-success status throws, and the exception reaches the caller.
                    httpResponse.EnsureSuccessStatusCode();
                    var videoSize = httpResponse.Content.Headers.ContentLength;

                    // Bytes are divided by 1024 twice and rounded to two decimals. For example,
                    // 1,572,864 gives "1.5MB". A missing Content-Length is null, which converts to
                    // 0 and gives "0MB".
                    return Math.Round(Convert.ToDouble(videoSize) / 1024 / 1024, 2).ToString() + "MB";
                }
            }
        }
    }
}
