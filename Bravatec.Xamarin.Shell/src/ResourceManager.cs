/*
 * Keeps one manager per resource id, loads that resource's record from the bookshelf API, and then
 * opens it in a way that depends on its type, file name and platform. GetManager caches instances
 * in a static dictionary, so State, Resource and the cached handler type persist across calls for
 * the same id. PrepareOpen is the entry point: while the resource is unloaded or failed it calls
 * Load with itself as the callback, and once loaded it dispatches on HandlerType to video
 * playback, a storage URL lookup, an external link or an unsupported notice. Open then shows the
 * URL in an in-app WebView page, hands it to the system, or passes it to the launcher. Many exit
 * paths, including failures, raise ResourceOpened.
 */
using PCLStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

namespace Bravatec.Xamarin.Shell
{
    public class ResourceManager
    {
        /// <summary>
        /// Raised through OnResourceOpened when an open attempt ends, on both success and failure
        /// paths. It is a public delegate field, so subscribers assign or combine it directly.
        /// </summary>
        public EventHandler ResourceOpened;
        /// <summary>
        /// Unloaded or Failed makes PrepareOpen load first. A successful Load sets Loaded, which
        /// PrepareOpen then replaces with Attempting.
        /// </summary>
        public State State { get; set; }
        /// <summary>
        /// Computed lazily by GetHandlerType and cached in _handlerType. Unsupported doubles as the
        /// not-yet-computed marker, so a genuinely unsupported resource such as a zip on iOS is
        /// re-evaluated on every read. The first read needs Resource to be set, because
        /// GetHandlerType dereferences it.
        /// </summary>
        public ResourceHandlerType HandlerType
        {
            get
            {   if(_handlerType == ResourceHandlerType.Unsupported)
                {
                    return _handlerType = GetHandlerType();
                }
                return _handlerType;
            }
        }

        /// <summary>
        /// Created on the first GetManager call. This class never removes entries.
        /// </summary>
        private static Dictionary<int, ResourceManager> _resourceManagers;
        public Resources Resource { get; private set; }
        private int _resourceId;
        /// <summary>
        /// Prefers the id from the loaded record. Before a load succeeds, it falls back to the id
        /// given to the constructor.
        /// </summary>
        public int ResourceId
        {
            get
            {
                if (Resource != null)
                    return (int)Resource.ResourceId;
                return _resourceId;
            }
        }
        /// <summary>
        /// Files recorded by IntentHandler, whether their download completed or failed. This class
        /// only appends to the list.
        /// </summary>
        public List<IFile> _filesToRemoveOnAppearing = new List<IFile>();

        /// <summary>
        /// Resolved on every access from the menu's shared data manager and cast to the concrete
        /// type. It supplies the API client, display options, video playback and fault handling.
        /// </summary>
        DataManager _dataManager => (DataManager)Forms.Menu.Menu.DataManager;
        private ResourceHandlerType _handlerType = ResourceHandlerType.Unsupported;

        /// <summary>
        /// Stores only the id. Nothing is fetched until Load or PrepareOpen runs.
        /// </summary>
        public ResourceManager(int resourceId)
        {
            _resourceId = resourceId;
        }

        /// <summary>
        /// Returns the same instance for repeated calls with one id, e.g. two calls for id 42 share
        /// a manager and its loaded state.
        /// </summary>
        public static ResourceManager GetManager(int resourceId)
        {
            if(_resourceManagers == null)
            {
                _resourceManagers = new Dictionary<int, ResourceManager>();
            }
            if (!_resourceManagers.ContainsKey(resourceId))
            {
                _resourceManagers.Add(resourceId, new ResourceManager(resourceId));
            }
            return _resourceManagers[resourceId];
        }

        /// <summary>
        /// Waits on the API call through Task.Run(...).Result, so it returns only after the request
        /// finishes. With data it stores the record, sets Loaded and queues the callback on the
        /// main thread. A successful call with no data shows an alert, sets Failed and raises the
        /// event. When success is false, State and Resource are left as they were and no event is
        /// raised.
        /// </summary>
        public void Load(Action callback = null)
        {
            try
            {
                var (success, data) = Task.Run(async () => await _dataManager.api.CallApiAsync<Resources>("/v1/bookshelf/ResourceId?Id=" + _resourceId)).Result;
                if(success)
                {
                    if(data == null)
                    {
                        Device.BeginInvokeOnMainThread(() => 
                        {
                            Application.Current.MainPage.DisplayAlert("Notice", "Error while loading resource " + ResourceId, "Close");
                        });
                        State = State.Failed;
                        OnResourceOpened(this, new EventArgs());
                        return;
                    }
                    Resource = data;
                    State = State.Loaded;
                    if(callback != null)
                    {
                        Device.BeginInvokeOnMainThread(callback);
                    }
                }                
            }
            catch (Exception e)
            {
                // An exception from .Result arrives wrapped in an AggregateException. State is not
                // changed here, so it keeps its previous value.
                _dataManager.GenericFaultHandling(e);
                OnResourceOpened(this, new EventArgs());
            }          
        }

        public void PrepareOpen()
        {
            if(State == State.Unloaded || State == State.Failed)
            {
                Load(PrepareOpen);
                // Set after Load returns because Load runs synchronously. Setting it earlier would
                // let a Failed result from Load be overwritten; as written, Attempting replaces
                // only a Loaded result, so an unsuccessful load is retried on the next call. The
                // following call from the callback then runs on the main thread, after this
                // assignment.
                if (State == State.Loaded)
                    State = State.Attempting;
                return;
            }

            // State has a public setter, so reaching this point does not guarantee a loaded
            // record. The event is raised before throwing so subscribers still hear that the
            // attempt ended.
            if(Resource == null)
            {
                OnResourceOpened(this, new EventArgs());
                throw new NullReferenceException("Resouce is null");
            }

            // Category resources are rejected here. As above, the event fires before the
            // exception.
            if (Resource.ResourceType == "Category")
            {
                OnResourceOpened(this, new EventArgs());
                throw new InvalidDataException("Open method does not support the opening of categories!");
            }
            
            switch(HandlerType)
            {
                // GetHandlerType already found a YouTube link in FileName, so it goes straight to
                // the player.
                case ResourceHandlerType.YouTube:
                    _dataManager.PlayVideo(Resource.Description, Resource.FileName, this.ResourceId);
                    OnResourceOpened(this, new EventArgs());
                    break;
                // The storage file name is "<id>_<FileName>", e.g. resource 42 with FileName a.pdf
                // requests 42_a.pdf in the resources container. The success flag is discarded, and
                // the first dictionary value becomes the URL, or an empty string if there is none.
                case ResourceHandlerType.Video:
                case ResourceHandlerType.Regular:
                    var (_, data) = Task.Run(async () => await _dataManager.api.CallApiAsync<Dictionary<string, string>>("/v1/news/AzureUrl?ContainerName=resources&Filename=" + ResourceId + "_" + Resource.FileName)).Result;
                    string s_Url = data != null && data.Count > 0 ? data.First().Value : "";
                    GetAzureStorageUrlCompleted(s_Url);
                    break;
                // Open is queued on the main thread, and the event is raised at once, before Open
                // has run.
                case ResourceHandlerType.Link:                    
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Open(Resource.FileName);
                    });
                    OnResourceOpened(this, new EventArgs());
                    break;
                // Reached for Unsupported, such as a zip resource on iOS.
                default:
                    Application.Current.MainPage.DisplayAlert("Notice", "The resource type '" + Resource.ResourceType + "' is not supported on your platform. Please go to our web console to view this resource.", "Close");
                    OnResourceOpened(this, new EventArgs());
                    break;
            }
        }

        /// <summary>
        /// Completes the Video and Regular path. An empty URL shows an error, Video plays the URL,
        /// and Regular hands it to Open, which raises the event itself on its own paths.
        /// </summary>
        private void GetAzureStorageUrlCompleted(string s_Url)
        {
            try
            {
                if(string.IsNullOrWhiteSpace(s_Url))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Notice", "Error while opening resource " + ResourceId, "Close");
                    });
                    OnResourceOpened(this, new EventArgs());
                    return;
                }
                if (HandlerType == ResourceHandlerType.Video)
                {
                    _dataManager.PlayVideo(Resource.Description, s_Url, this.ResourceId);
                    OnResourceOpened(this, new EventArgs());
                    return;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    Open(s_Url);
                });
            }
            catch (Exception e)
            {
                _dataManager.GenericFaultHandling(e);
                OnResourceOpened(this, new EventArgs());
            }      
        }

        /// <summary>
        /// Decides how to show a URL. YouTube links on url-type resources go to the player, images
        /// are wrapped in generated HTML, and other non-video URLs on Android go to the system. The
        /// remaining cases end on the main thread in the launcher or in a WebView page. Resource
        /// must be loaded, because its description and type are read here.
        /// </summary>
        public async void Open(string url, bool markAsViewed = false, string description = null)
        {
            if (markAsViewed)
            {
                // The POST completes before anything is shown, and its result is not inspected.
                var resultViewed = Task.Run(async () => await _dataManager.api.CallApiAsync<bool>("/v1/bookshelf/MarkResourceId?Id=" + ResourceId, RequestMethod.Post)).Result;
            }

            if (description == null)
            {
                description = Resource.Description;
            }

            // The YouTube test reads Resource.FileName, not the url argument, so for such
            // resources the passed url is not used.
            if (Resource.ResourceType.Equals("url", StringComparison.CurrentCultureIgnoreCase))
            {
                if (Resource.FileName.ToLower().Contains("youtube.com/") || Resource.FileName.ToLower().Contains("youtu.be/"))
                {
                    _dataManager.PlayVideo(description, Resource.FileName, this.ResourceId);
                    OnResourceOpened(this, new EventArgs());
                    return;
                }
            }

            // This check comes after the YouTube test, so YouTube resources open even with an
            // empty url.
            if (string.IsNullOrWhiteSpace(url))
            {
                OnResourceOpened(this, new EventArgs());
                throw new Exception("You must pass through a URL that has a value!");
            }

            // Built for the image branch. The final branch creates its own page on the main
            // thread.
            Grid openPage = new Grid()
            {
                BackgroundColor = Color.White
            };

            ActivityIndicator pageLoader = new ActivityIndicator()
            {
                Color = _dataManager.Options.ActivityIndicatorColor,
                IsVisible = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            ContentPage cp_ResourceViewer = new ContentPage
            {
                Title = description,
                BackgroundColor = _dataManager.Options.PageBackground
            };

            WebView wv = new WebView()
            {
                BackgroundColor = _dataManager.Options.PageBackground,
                IsVisible = true
            };

            // Images are embedded in a generated HTML page as a full-width img tag, with the
            // source taken from HelperMethods.GetUrl, instead of navigating to the file.
            if (FileTypeExtentions.GetFileType(url) == FileType.Image)
            {
                string html_img = "<html>" +
                    "<head>" +
                        "<style type=\"text/css\">" +
                            " html,body { margin:0; padding:0; background: #FFFFFF;" +
                            " color: #242424;" +
                            " font-size:13px; " +
                            "font-family: Verdana, Geneva, sans-serif; } " +
                        "</style>" +
                    "</head>" +
                    "<body>" +
                        "<div style=\"width:100%;text-align:center;\">" +
                            "<img style=\"width:100%;\" src=\"" + HelperMethods.GetUrl(url) + "\" />" +
                        "</div>" +
                    "</body>" +
                    "</html>";

                NavigationPage.SetHasNavigationBar(cp_ResourceViewer, _dataManager.Options.ShowNavBarMenu);                
                openPage.Children.Add(wv, 0, 0);
                
                // Removes the loading indicator on the main thread, but only if it is still a
                // child of the grid.
                wv.Navigated += (object sender, WebNavigatedEventArgs e) => 
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if(pageLoader == null || !openPage.Children.Contains(pageLoader))
                        {
                            return;
                        }
                        wv.IsVisible = true;
                        openPage.Children.Remove(pageLoader);
                    });
                };
                wv.Source = new HtmlWebViewSource()
                {
                    Html = html_img
                };

                // The page is pushed before its content is assigned, and the event is raised after
                // the push completes.
                await Application.Current.MainPage.Navigation.PushAsync(cp_ResourceViewer);
                cp_ResourceViewer.Content = wv;
                OnResourceOpened(this, new EventArgs());
            }
            else if (Device.RuntimePlatform == Device.Android && FileTypeExtentions.GetFileType(url) != FileType.Video)
            {
                // On Android, every URL that is neither an image nor a video is handed to the
                // system.
                Device.OpenUri(new Uri(url));
                OnResourceOpened(this, new EventArgs());
            }
            else
            {
                // Remaining cases: video on Android, and every non-image file on other platforms.
                NavigationPage.SetHasNavigationBar(cp_ResourceViewer, _dataManager.Options.ShowNavBarMenu);

                if(global::Xamarin.Forms.Device.RuntimePlatform == Device.Android && FileTypeExtentions.GetFileType(url) != FileType.Video && FileTypeExtentions.GetFileType(url) != FileType.Url)
                {                    
                    if(FileTypeExtentions.GetFileType(url) == FileType.Pdf)
                    {
                        var device = global::Xamarin.Forms.DependencyService.Get<IDevice>();
                        if (device != null)
                        {
                            if (device.OldAPILevel())
                            {
                                try
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {                    
                                        if(await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage) != PermissionStatus.Granted)
                                        {
                                            await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Need Access", _dataManager), HelperMethods.GetTranslationText("This app requires access to storage in order to download files", _dataManager), "OK");
                                        }
                                        else
                                            DependencyService.Get<IDevice>().IntentDocument(ResourceId, url, IntentHandler);
                                    });
                                } 
                                catch { }
                            }
                            else
                            {
                                url.EncodeNonAsciiCharacters().Replace(" ", "%20").OpenLinkInNewPage();
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(url));
                            });
                        }
                        return;
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(url));
                    }); 
                    return;
                }
                // The page is rebuilt and the choice made on the main thread. Android video goes
                // to the launcher, resources whose type contains "pdf" go to the launcher with an
                // encoded URL, and anything else loads in a pushed WebView page.
                Device.BeginInvokeOnMainThread(() =>
                {
                    cp_ResourceViewer = new ContentPage
                    {
                        Title = description,
                        BackgroundColor = _dataManager.Options.PageBackground
                    };

                    NavigationPage.SetHasNavigationBar(cp_ResourceViewer, _dataManager.Options.ShowNavBarMenu);

                    if (global::Xamarin.Forms.Device.RuntimePlatform == Device.Android)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(HelperMethods.GetUrl(url)));
                        });
                    }
                    else if(Resource.ResourceType.ToLower().Contains("pdf"))
                    {
                        // Spaces become %20 after the non-ASCII encoding, e.g. "my file.pdf"
                        // becomes "my%20file.pdf".
                        string newUrl = url.EncodeNonAsciiCharacters();
                        newUrl = newUrl.Replace(" ", "%20");         
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            global::Xamarin.Essentials.Launcher.TryOpenAsync(new Uri(newUrl));
                        });
                    }
                    else   
                    {
                        string newUrl = url.EncodeNonAsciiCharacters();
                        wv = new WebView()
                        {
                            BackgroundColor = _dataManager.Options.PageBackground
                        };

                        cp_ResourceViewer.Content = wv;

                        // The push is not awaited, so the source is assigned while navigation may
                        // still be in progress.
                        Application.Current.MainPage.Navigation.PushAsync(cp_ResourceViewer);
                        wv.Source = HelperMethods.GetUrl(newUrl);
                    }
                    // Raised for all three choices, once their work has been queued.
                    OnResourceOpened(this, new EventArgs());
                });
            }
        }

        /// <summary>
        /// Ignores null arguments and reports that are neither complete nor failed. On failure it
        /// starts deleting the file without awaiting, and in both the completed and the failed case
        /// it records the file in _filesToRemoveOnAppearing.
        /// </summary>
        private void IntentHandler(Forms.DownloadEventArgs downloadArgs)
        {
            if(downloadArgs == null || (!downloadArgs.Complete && downloadArgs.Exception == null))
            {
                return;
            }
            if(downloadArgs.Exception != null)
            {
                downloadArgs.File.DeleteAsync();
            }
            _filesToRemoveOnAppearing.Add(downloadArgs.File);
        }

        private ResourceHandlerType GetHandlerType()
        {
            string type = Resource.ResourceType.ToLower();            
            
            if(type == "zip" && Device.OS == TargetPlatform.iOS)
            {
                return ResourceHandlerType.Unsupported;
            }
            if(type.StartsWith("mp4") || type.StartsWith("video") || type.StartsWith("mov"))
            {
                return ResourceHandlerType.Video;
            }
            string fileName = Resource.FileName.ToLower();
            if(type.StartsWith("url"))
            {
                if(fileName.Contains("youtube.com/") || fileName.Contains("youtu.be/"))
                {
                    return ResourceHandlerType.YouTube;
                }
            }
            
            if(fileName.StartsWith("http://") || fileName.StartsWith("https://"))
            {
                return ResourceHandlerType.Link;
            }
            return ResourceHandlerType.Regular;
        }

        public void OnResourceOpened(object sender, EventArgs args)
        {            
            // Invokes the delegate only if it has subscribers, with the sender and arguments
            // passed through unchanged.
            ResourceOpened?.Invoke(sender, args);
        }            
    }
}
