/*
 * Lets the user capture or pick a photo or video, or pick any file, and turns the result into a
 * FileUpload whose bytes can be sent to the document API. GetFileUserActionAsync shows a sheet of
 * upload types and hands off to AttachPhotos, AttachVideos or the file picker. The photo and video
 * paths go through GetMediaFileFromUserAction, which asks for media type and source and then calls
 * TakePhoto, PickPhoto, TakeVideo or PickVideo. Each of those checks permissions first: a
 * DependencyService permission service on Android 13 and later, and Plugin.Permissions through
 * EnsurePermissions everywhere else. UploadFileDocApi then sends the bytes in three API calls that
 * must run in order.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Enums;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using EssentialsPermissionStatus = Xamarin.Essentials.PermissionStatus;

namespace Bravatec.Xamarin.Shell.Controllers
{
    /// <summary>
    /// Stateless apart from the fixed _appName. Every user-facing failure here is shown as an alert
    /// and reported to the caller as null, or as ContentType.None with a null file, rather than
    /// thrown.
    /// </summary>
    public static class MediaController
    {
        /// <summary>
        /// Used both as the media storage directory and as the prefix of default photo and video
        /// file names.
        /// </summary>
        private static string _appName  = "app";

        /// <summary>
        /// Recomputed on every read from the current local date, so names follow the pattern
        /// "app-photo-" plus yyyy-MM-dd. Every capture taken on the same day gets the same base
        /// name.
        /// </summary>
        private static string _mediaStorageName
        {
            get
            {
                return $"{_appName}-photo-{DateTime.Now.ToString("yyyy-MM-dd")}";
            }
        }
        /// <summary>
        /// Returns null after showing an alert when the device has no camera, cannot take photos,
        /// or a permission is refused. Otherwise it returns whatever Plugin.Media's TakePhotoAsync
        /// yields, which is null if the user backs out of the camera.
        /// </summary>
        public static async Task<MediaFile> TakePhoto(DataManager dataManager, bool allowCrop = true, StoreCameraMediaOptions customOptions = null)
        {

            // Initialize is awaited before the capability flags are read, so IsCameraAvailable and
            // IsTakePhotoSupported reflect the device and not an uninitialised plugin.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Taking photos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                return null;
            }

            //if android 13 or later
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                // On Android 13 and later the storage check goes through an IReadWritePermission
                // implementation resolved from DependencyService, not through Plugin.Permissions.
                // The service is only asked to request when the current status is not Granted, so
                // an already granted user sees no prompt.
                var readWritePermission = DependencyService.Get<IReadWritePermission>();
                var readWritePermissionStatus = await readWritePermission.CheckStatusAsync();

                //request permissions
                if(readWritePermissionStatus != EssentialsPermissionStatus.Granted)
                {
                    readWritePermissionStatus = await readWritePermission.RequestAsync();
                }

                if (readWritePermissionStatus == EssentialsPermissionStatus.Granted)
                {
                    StoreCameraMediaOptions options = GetDefaultTakePhotoOptions();
                    options.AllowCropping = allowCrop;
                    // A non-null customOptions replaces the defaults object entirely. allowCrop is
                    // therefore applied only to the defaults and has no effect on options the
                    // caller supplies.
                    if (customOptions != null)
                        options = customOptions;
                    // Plugin.Media's VerifyOptions runs on whichever options object won, custom or
                    // default, before the capture starts.
                    options.VerifyOptions();
                    return await CrossMedia.Current.TakePhotoAsync(options);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Taking photos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                    return null;
                }
            }

            //else older android or other platforms
            var requiredPermissions = new[] { Permission.Camera, Permission.Photos, Permission.Storage };
            // On every platform other than Android 13 and later, camera, photos and storage must
            // all be granted. If any is still refused after the request, the user is told which
            // ones and may jump to app settings. The capture then does not run.
            var (success, nonGrantedPermissions) = await EnsurePermissions(requiredPermissions);
            if (!success)
            {
                await AlertNonGrantedPermissions(dataManager, nonGrantedPermissions);
                return null;
            }
            StoreCameraMediaOptions nonAndroidOptions = GetDefaultTakePhotoOptions();
            nonAndroidOptions.AllowCropping = allowCrop;
            if (customOptions != null)
                nonAndroidOptions = customOptions;
            nonAndroidOptions.VerifyOptions();
            return await CrossMedia.Current.TakePhotoAsync(nonAndroidOptions);
        }

        /// <summary>
        /// Follows the same structure as TakePhoto but checks IsPickPhotoSupported and calls
        /// PickPhotoAsync. There is no crop flag and no VerifyOptions step.
        /// </summary>
        public static async Task<MediaFile> PickPhoto(DataManager dataManager, PickMediaOptions customOptions = null)
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Choosing images from your gallery is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                return null;
            }

            //if android 13 or later
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                var readWritePermission = DependencyService.Get<IReadWritePermission>();
                var readWritePermissionStatus = await readWritePermission.CheckStatusAsync();

                //request permissions
                if (readWritePermissionStatus != EssentialsPermissionStatus.Granted)
                {
                    readWritePermissionStatus = await readWritePermission.RequestAsync();
                }

                if (readWritePermissionStatus == EssentialsPermissionStatus.Granted)
                {
                    PickMediaOptions options = GetDefaultPickPhotoOptions();
                    // As in TakePhoto, customOptions replaces the default compression and size
                    // settings rather than being merged with them.
                    if (customOptions != null)
                        options = customOptions;
                    return await CrossMedia.Current.PickPhotoAsync(options);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Selecting photos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                    return null;
                }
            }

            //else older android or other platforms
            var requiredPermissions = new[] { Permission.Camera, Permission.Photos, Permission.Storage };
            // Picking from the gallery still asks for Camera along with Photos and Storage on this
            // path, so refusing the camera permission also blocks gallery picking.
            var (success, nonGrantedPermissions) = await EnsurePermissions(requiredPermissions);
            if (!success)
            {
                await AlertNonGrantedPermissions(dataManager, nonGrantedPermissions);
                return null;
            }
            PickMediaOptions nonAndroidOptions = GetDefaultPickPhotoOptions();
            if (customOptions != null)
                nonAndroidOptions = customOptions;
            return await CrossMedia.Current.PickPhotoAsync(nonAndroidOptions);
        }





        /// <summary>
        /// Mirrors TakePhoto for video. It uses the video-specific permission service on Android 13
        /// and later and adds Microphone to the permission set elsewhere.
        /// </summary>
        public static async Task<MediaFile> TakeVideo(DataManager dataManager, bool allowCrop = true, StoreVideoOptions customOptions = null)
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Taking videos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                return null;
            }

            //if android 13 or later
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                // IReadWriteVideoPermission exposes separate check and request methods for video,
                // used in place of the image permission service used by the photo paths.
                var readWritePermission = DependencyService.Get<IReadWriteVideoPermission>();
                var readWritePermissionStatus = await readWritePermission.CheckVideoStatusAsync();

                //request permissions
                if (readWritePermissionStatus != EssentialsPermissionStatus.Granted)
                {
                    readWritePermissionStatus = await readWritePermission.RequestVideoAsync();
                }

                if (readWritePermissionStatus == EssentialsPermissionStatus.Granted)
                {
                    StoreVideoOptions options = GetDefaultTakeVideoOptions();
                    options.AllowCropping = allowCrop;
                    if (customOptions != null)
                        options = customOptions;
                    options.VerifyOptions();
                    return await CrossMedia.Current.TakeVideoAsync(options);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Taking videos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                    return null;
                }
            }

            //else older android or other platforms
            var requiredPermissions = new[] { Permission.Camera, Permission.Photos, Permission.Storage, Permission.Microphone };
            // The microphone is included so recorded video can carry audio. A refusal of any of
            // the four permissions stops the recording before the camera opens.
            var (success, nonGrantedPermissions) = await EnsurePermissions(requiredPermissions);
            if (!success)
            {
                await AlertNonGrantedPermissions(dataManager, nonGrantedPermissions);
                return null;
            }
            StoreVideoOptions nonAndroidOptions = GetDefaultTakeVideoOptions();
            nonAndroidOptions.AllowCropping = allowCrop;
            if (customOptions != null)
                nonAndroidOptions = customOptions;
            nonAndroidOptions.VerifyOptions();
            return await CrossMedia.Current.TakeVideoAsync(nonAndroidOptions);
        }

        /// <summary>
        /// Takes no options and calls PickVideoAsync with the plugin's own defaults. The permission
        /// checks are the same as in TakeVideo, including camera and microphone, even though
        /// nothing is recorded.
        /// </summary>
        public static async Task<MediaFile> PickVideo(DataManager dataManager)
        {
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickVideoSupported)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Choosing videos from your gallery is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                return null;
            }

            //if android 13 or later
            if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major >= 13)
            {
                var readWritePermission = DependencyService.Get<IReadWriteVideoPermission>();
                var readWritePermissionStatus = await readWritePermission.CheckVideoStatusAsync();

                //request permissions
                if (readWritePermissionStatus != EssentialsPermissionStatus.Granted)
                {
                    readWritePermissionStatus = await readWritePermission.RequestVideoAsync();
                }

                if (readWritePermissionStatus == EssentialsPermissionStatus.Granted)
                {              
                    // When the video permission is granted, the picked file, or null if the user
                    // cancels, goes straight back with no further processing.
                    return await CrossMedia.Current.PickVideoAsync();
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("Selecting videos is currently not supported on your device", dataManager)}!", HelperMethods.GetTranslationText("Close", dataManager));
                    return null;
                }
            }


            //else older android or other platforms
            var requiredPermissions = new[] { Permission.Camera, Permission.Photos, Permission.Storage, Permission.Microphone };
            var (success, nonGrantedPermissions) = await EnsurePermissions(requiredPermissions);
            if (!success)
            {
                await AlertNonGrantedPermissions(dataManager, nonGrantedPermissions);
                return null;
            }
            return await CrossMedia.Current.PickVideoAsync();
        }





        /// <summary>
        /// Builds a fresh options object on every call, so callers such as TakePhoto can change
        /// AllowCropping without affecting later calls. It produces the same date-based name as
        /// _mediaStorageName, with quality 70, rear camera and large size.
        /// </summary>
        public static StoreCameraMediaOptions GetDefaultTakePhotoOptions()
        {
            return new StoreCameraMediaOptions
            {
                Name = $"{_appName}-photo-{DateTime.Now.ToString("yyyy-MM-dd")}",
                Directory = _appName,
                CompressionQuality = 70,
                DefaultCamera = CameraDevice.Rear,
                PhotoSize = PhotoSize.Large,
            };
        }

        /// <summary>
        /// Only compression and size are set. Pick options have no name or directory, because the
        /// file already exists in the gallery.
        /// </summary>
        public static PickMediaOptions GetDefaultPickPhotoOptions()
        {
            return new PickMediaOptions
            {
                CompressionQuality = 70,
                PhotoSize = PhotoSize.Large,           
            };
        }

        /// <summary>
        /// Uses _mediaStorageName, so a video saved on a given day carries the same "-photo-" base
        /// name as photos. Medium quality and compression 50 keep video files smaller than the
        /// photo defaults.
        /// </summary>
        public static StoreVideoOptions GetDefaultTakeVideoOptions()
        {
            return new StoreVideoOptions
            {
                Name = _mediaStorageName,
                Directory = _appName,
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 50,
                Quality = VideoQuality.Medium,
                DefaultCamera = CameraDevice.Rear,
            };
        }

        /// <summary>
        /// Returns true with an empty array when every permission ends up Granted. Otherwise it
        /// returns false with exactly the permissions still not granted. Listing the same
        /// permission twice makes Dictionary.Add throw an ArgumentException.
        /// </summary>
        public static async Task<(bool success, Permission[] nonGrantedPermissions)> EnsurePermissions(params Permission[] permissions)
        {
            var statuses = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                // Checks run one at a time in the order given, and every status is recorded before
                // deciding whether to prompt.
                statuses.Add(p, await CrossPermissions.Current.CheckPermissionStatusAsync(p));
            }
            // The system is only prompted when at least one permission is missing. A user who
            // already granted everything sees no dialog.
            if (statuses.Any(p => p.Value != PermissionStatus.Granted))
            {
                // The full list is requested in one batch, including permissions already granted.
                // Only the keys returned overwrite the earlier statuses, so a permission missing
                // from the response keeps its checked status.
                var newStatuses = await CrossPermissions.Current.RequestPermissionsAsync(permissions);
                foreach (var k in newStatuses.Keys)
                {
                    statuses[k] = newStatuses[k];
                }
            }
            // Example: Camera Granted and Storage Denied before the request, with Storage still
            // Denied afterwards, leave one entry. The method then returns (false, [Storage]).
            var nonGrantedPermissions = statuses.Where(p => p.Value != PermissionStatus.Granted).ToDictionary(p => p.Key, p => p.Value);
            var success = nonGrantedPermissions.Count == 0;
            // On success the caller gets an empty array, never null, so it can be iterated without
            // a null check.
            return (success, success ? new Permission[] { } : nonGrantedPermissions.Keys.ToArray());
        }





        //single photo user action
        public static async Task<(ContentType, MediaFile)> GetPhotoFromUserAction(DataManager dataManager)
        {
            // Any exception thrown while choosing or capturing a photo becomes an alert plus
            // (ContentType.None, null), so the caller never sees the exception.
            try
            {
                return await GetMediaFileFromUserAction(dataManager, HelperMethods.GetTranslationText("Photo", dataManager));
            }
            catch (Exception x)
            {
                await Application.Current.MainPage.DisplayAlert($"{HelperMethods.GetTranslationText("Oops", dataManager)}!", HelperMethods.GetTranslationText("Unable to upload photo from camera roll. Please upload from another folder", dataManager), "OK");
                x.ToString();
                return (ContentType.None, null);
            }
        }

        //single video user action
        public static async Task<(ContentType, MediaFile)> GetVideoFromUserAction(DataManager dataManager)
        {
            // Unlike the photo variant, this has no try block, so exceptions reach the caller.
            // AttachVideos catches them there.
            return await GetMediaFileFromUserAction(dataManager, HelperMethods.GetTranslationText("Video", dataManager));
        }

        //pick single media item user action
        public static async Task<(ContentType, MediaFile)> GetMediaFileFromUserAction(DataManager dataManager, string type = null, bool crop = false, PickMediaOptions pickMediaOptions = null, StoreCameraMediaOptions storeCameraMedia = null, StoreVideoOptions storeVideoOptions = null)
        {
            // When type is supplied, usually the translated "Photo" or "Video", the type sheet is
            // skipped and the flow starts at choosing gallery or camera.
            var mediaType = type;

            // Set only when the user picked the type from the sheet. It controls whether the
            // location sheet offers a Back button.
            var withBack = false;

            //ask which type of media to upload if a media type isnt provided
            if (string.IsNullOrWhiteSpace(mediaType))
            {
                //ask which type of media to upload
                mediaType = await Application.Current.MainPage.DisplayActionSheet(HelperMethods.GetTranslationText("Upload Media", dataManager ), HelperMethods.GetTranslationText("Cancel", dataManager), null, new string[] {
                    HelperMethods.GetTranslationText("Photo", dataManager ),
                       HelperMethods.GetTranslationText("Video", dataManager ) });

                withBack = true;
            }

            //return if the action is cancel
            if (mediaType == null || mediaType == HelperMethods.GetTranslationText("Cancel", dataManager ))
            {
                // DisplayActionSheet returns the cancel text when Cancel is tapped and null when
                // the sheet is dismissed, and both end the flow with no file.
                return (ContentType.None, null);
            }

            //ask location of media
            var media_location = await Application.Current.MainPage.DisplayActionSheet(HelperMethods.GetTranslationText("Upload Media", dataManager ), HelperMethods.GetTranslationText("Cancel", dataManager), withBack ? HelperMethods.GetTranslationText("Back", dataManager ) : null, new string[] {
                    HelperMethods.GetTranslationText("Gallery", dataManager ),
                       HelperMethods.GetTranslationText("Camera", dataManager ) });

            // The chosen type is lowercased and compared with the lowercased translations of
            // "photo" and "video". Any other string matches neither branch and ends with (None,
            // null).
            var mediaTypeLower = mediaType.ToLower();

            MediaFile photo = null;
            ContentType contentType = ContentType.None;

            //navigate to previous action
            if (media_location == HelperMethods.GetTranslationText("back", dataManager ))
            {
                // Re-enters with the chosen type already set, so the type sheet is skipped and
                // withBack is false. The location sheet therefore reappears without Back, and crop
                // and the option arguments fall back to their defaults.
                return await GetMediaFileFromUserAction(dataManager, mediaType);
            } //photo from gallery
            else if (media_location == HelperMethods.GetTranslationText("Gallery", dataManager ))
            {

                if (mediaTypeLower == HelperMethods.GetTranslationText("photo", dataManager ).ToLower())
                {

                    photo = await PickPhoto(dataManager, pickMediaOptions);
                    contentType = ContentType.Photo;
                }

                if (mediaTypeLower == HelperMethods.GetTranslationText("video", dataManager ).ToLower())
                {

                    photo = await PickVideo(dataManager);
                    contentType = ContentType.Video;
                }
            }
            else if (media_location == HelperMethods.GetTranslationText("Camera", dataManager ))
            {

                if (mediaTypeLower == HelperMethods.GetTranslationText("photo", dataManager ).ToLower())
                {
                    photo = await TakePhoto(dataManager,crop,storeCameraMedia);
                    contentType = ContentType.Photo;
                }

                if (mediaTypeLower == HelperMethods.GetTranslationText("video", dataManager ).ToLower())
                {
                    photo = await TakeVideo(dataManager, crop, storeVideoOptions);
                    contentType = ContentType.Video;
                }
            }



            // A null file always reports ContentType.None, even when a branch already set Photo or
            // Video. A cancelled or refused capture therefore looks the same as choosing Cancel.
            if (photo == null)
                return (ContentType.None, photo);

            return (contentType, photo);
        }

        /// <summary>
        /// Each permission's enum name is used as a translation key. The translated names are
        /// joined with commas and no spaces, so Camera and Storage become "Camera,Storage" after
        /// translation.
        /// </summary>
        private static async Task AlertNonGrantedPermissions(DataManager dataManager, Permission[] nonGrantedPermissions)
        {
            string nonGrantedPermissionsString = "";

            for(int i =0; i < nonGrantedPermissions.Count(); i ++) {
                nonGrantedPermissionsString += (HelperMethods.GetTranslationText(nonGrantedPermissions[i].ToString(), dataManager));
                if(i != nonGrantedPermissions.Count()-1)
                {
                    nonGrantedPermissionsString += ",";
                }
            }


            string warningMessage = "";
            warningMessage += "NB. " + HelperMethods.GetTranslationText("Unable to continue as the following permissions are not granted", dataManager) + ":";


            // The accept button here is the translated "Cancel" and the cancel button is "Yes".
            // DisplayAlert returns false when "Yes" is tapped, and the negation makes that choice
            // open the app settings.
            if (!await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice",dataManager),$"{warningMessage} {nonGrantedPermissionsString}\n\n{HelperMethods.GetTranslationText("Would you like to open your settings to grant these permissions now",dataManager)}", HelperMethods.GetTranslationText("Cancel",dataManager) , HelperMethods.GetTranslationText("Yes", dataManager))){
                try
                {
                    //attempt to open app permission settings
                    CrossPermissions.Current.OpenAppSettings();
                }
                catch(Exception x)
                {
                    // This fallback alert uses untranslated English strings, unlike the rest of
                    // the method, and shows the exception message.
                    await Application.Current.MainPage.DisplayAlert("Notice", $"Failed to open settings: {x.Message}", "Close");
                }
            }



        }






        //attach single file from user action on any platform
        public static async Task<FileUpload> GetFileUserActionAsync(DataManager dataManager, params string[] fileTypes)
        {

            //upload type options
            var selection = await Application.Current.MainPage.DisplayActionSheet($"Upload a file", "Cancel", null, fileTypes);

            // The selection is matched against the literal English strings "Photos", "Videos" and
            // "Files". Callers must pass exactly these in fileTypes for a branch to run, and
            // Cancel, a dismissed sheet or any other label returns null.
            switch (selection)
            {
                // The photo and video branches produce a FileUpload of the whole media file in
                // memory, through GetMediaFileFromUserAction and AttachImageSelection.
                case "Photos":
                    {
                        //attempt to attach photos
                        return await AttachPhotos(dataManager);
                    }

                case "Videos":
                    {
                        //attempt to attach videos
                        return await AttachVideos(dataManager);
                    }

                // Only Storage is checked here, through Plugin.Permissions, on every platform.
                case "Files":
                    {
                        var requiredPermission = Permission.Storage;
                        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(requiredPermission);
                        //attempt to attach file
                        if (status != PermissionStatus.Granted)
                        {
                            // The rationale alert is informational only. The permission request
                            // that follows runs whether or not it was shown.
                            if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(requiredPermission))
                            {
                                await Application.Current.MainPage.DisplayAlert("Notice", "This app requires access to your storage. Please allow this permission in your settings.", "OK");
                            }
                            // The status is read again after the request, because the request's
                            // return value is not used.
                            await CrossPermissions.Current.RequestPermissionsAsync(requiredPermission);
                            if (await CrossPermissions.Current.CheckPermissionStatusAsync(requiredPermission) != PermissionStatus.Granted)
                            {
                                // DisplayAlert returns true for the accept button "OK", which
                                // opens app settings. "Back" just returns null.
                                if (await Application.Current.MainPage.DisplayAlert("Required Permission Not Approved", "In order to upload a document, you must first grant us the neccessary permissions", "OK", "Back"))
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                                return null;
                            }
                        }

                        // Runs on every platform once storage is granted. It uses
                        // Xamarin.Essentials FilePicker, which is not limited to Android.
                        return await AttachFileAndroid();
                    }

                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Reads the picked file through Plugin.FilePicker's DataArray and splits the name using
        /// the GetFilenameFromPath and FileExtention string helpers. It returns null when nothing
        /// is picked.
        /// </summary>
        private static async Task<FileUpload> AttachFileIOS()
        {
            var filedata = new CrossFilePicker();
            FileData file_data = await CrossFilePicker.Current.PickFile();
            if (file_data == null)
                return null;
            return new FileUpload
            {
                BytesToUpload = file_data.DataArray.ToList(),
                FileName = file_data.FileName.GetFilenameFromPath(),
                FileExtention = file_data.FileName.FileExtention()
            };
        }

        /// <summary>
        /// Returns null when the picker is cancelled or when reading the file throws. Otherwise it
        /// returns the whole file as bytes with CurrentChunk set to 0.
        /// </summary>
        private static async Task<FileUpload> AttachFileAndroid()
        {
            // An empty PickOptions sets no file type filter, so any file can be chosen.
            var result = await FilePicker.PickAsync(new PickOptions
            {

            }); // any file type!
            if (result != null)
            {
                try
                {
                    // The full content is copied into memory before the FileUpload is built, so
                    // memory use grows with file size.
                    Stream stream = await result.OpenReadAsync();

                    List<byte> fileAsBytes = new List<byte>();

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        fileAsBytes = memoryStream.ToArray().ToList();
                        memoryStream.Dispose();
                    }

                    // The name is split at the last dot. "report.final.pdf" gives extension "pdf"
                    // and name "report.final", and "README" gives an empty extension and the whole
                    // name.
                    var lastIdx = result.FileName.LastIndexOf(".", StringComparison.Ordinal);

                    var fileExtension = lastIdx >= 0 ? result.FileName.Substring(lastIdx + 1) : "";

                    var cleanedName = lastIdx >= 0 ? result.FileName.Substring(0, lastIdx) : result.FileName;


                    //atttach document
                    return new FileUpload { FileExtention = fileExtension, BytesToUpload = fileAsBytes, CurrentChunk = 0, FileName = cleanedName };
                }
                catch (Exception x)
                {
                    x.ToString();
                    return null;
                }
            }
            return null;
        }


        //attach images
        private static async Task<FileUpload> AttachPhotos(DataManager dataManager)
        {

            // The catch turns any exception from the photo flow into a permission hint alert and a
            // null result.
            try
            {

                var photoDetail = await GetPhotoFromUserAction(dataManager);


                // Item2 is the MediaFile. Null means the user cancelled or was refused, and
                // nothing is attached.
                if (photoDetail.Item2 == null)
                    return null;

                return AttachImageSelection(photoDetail.Item2);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("This app requires access to your photo library", dataManager)}. {HelperMethods.GetTranslationText("Please allow this permission in your settings", dataManager)}", "OK", HelperMethods.GetTranslationText("Cancel", dataManager));
                return null;
            }
        }

        private static async Task<FileUpload> AttachVideos(DataManager dataManager)
        {

            try
            {

                var filedetail = await GetVideoFromUserAction(dataManager);

                if (filedetail.Item2 == null)
                    return null;

                // Videos go through the same byte copy as photos, so the whole video is held in
                // memory.
                return AttachImageSelection(filedetail.Item2);
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Notice", dataManager), $"{HelperMethods.GetTranslationText("This app requires access to your camera", dataManager)}. {HelperMethods.GetTranslationText("Please allow this permission in your settings", dataManager)}", "OK", HelperMethods.GetTranslationText("Cancel", dataManager));
                return null;
            }
        }

        /// <summary>
        /// Copies the media stream into a byte list, then disposes the MediaFile. The caller must
        /// not use mediaFile after this returns.
        /// </summary>
        private static FileUpload AttachImageSelection(MediaFile mediaFile)
        {
            if (mediaFile == null)
                return null;

            using (MemoryStream ms = new MemoryStream())
            {
                mediaFile.GetStream().CopyTo(ms);

                // "jpg" is passed to FileExtention for every media file, including videos. The
                // name comes from the file's path.
                var image_atatchment = new FileUpload
                {
                    FileExtention = mediaFile.Path.FileExtention("jpg"),

                    BytesToUpload = ms.ToArray().ToList(),
                    CurrentChunk = 0,
                    FileName = mediaFile.Path.GetFilenameFromPath()
                };

                mediaFile.Dispose();

                return image_atatchment;
            }
        }

        /// <summary>
        /// Runs three calls in a fixed order. It inserts the document record to get its Id, uploads
        /// the bytes under that Id, then calls EndDocumentUpload. It returns the Id object only
        /// when all three succeed, and null when the user cancels or any step fails.
        /// </summary>
        public static async Task<IdObj> UploadFileDocApi(DataManager dataManager,FileUpload fileUpload, string Container, Documents UploadDoc)
        {
            //display warning for a large file
            if (fileUpload.BytesToUpload.Count > 10000000)  //large than 10 mb
            {
                // Files over 10,000,000 bytes, about 10 MB, ask for confirmation first. Declining
                // returns null before any API call is made.
                var proceed = await Application.Current.MainPage.DisplayAlert(HelperMethods.GetTranslationText("Warning",dataManager), "This is a large file. It is recommended to have a strong internet connection for uploading this file. Proceed?", HelperMethods.GetTranslationText("OK",dataManager),HelperMethods.GetTranslationText("Cancel",dataManager));
                if (!proceed)
                {
                    return null;
                }
            }


            // The upload name is the Id, an underscore, the file name, a dot and the extension
            // with every dot removed. Id 42, name "scan" and extension ".jpg" upload as
            // "42_scan.jpg". A null Item2 from the insert call makes docid_result.Id throw, which
            // the catch below handles.
            try
            {
                //upload doc data first.
                var docid_result = (await dataManager.api.CallApiAsync<IdObj>("/v1/misc/InsertDocument", RequestMethod.POST,UploadDoc)).Item2;


                //upload file
                if (!(await dataManager.api.UploadFile($"/v1/misc/UploadFile?Container={Container}", RequestMethod.POST, fileUpload.BytesToUpload.ToArray(), docid_result.Id.ToString(), $"{docid_result.Id}_{fileUpload.FileName}.{fileUpload.FileExtention.Replace(".", "")}")).Result)
                {
                    // A failed byte upload stops before EndDocumentUpload, so the end call is
                    // never made for that record.
                    return null;
                }


                // FileName and FileExtension are escaped for the query string, so a name
                // containing '&', '=' or '#' stays part of its parameter value.
                if (!(await dataManager.api.CallApiAsync<string>($"/v1/misc/EndDocumentUpload?Id={docid_result.Id}&FileName={Uri.EscapeDataString(fileUpload.FileName)}&FileExtension={Uri.EscapeDataString(fileUpload.FileExtention.Replace(".", ""))}", RequestMethod.DELETE)).Result)
                {
                    return null;
                }


                // Only this path returns the Id from the insert. Callers can treat a non-null
                // result as a fully completed upload.
                return docid_result;

            }
            catch (Exception x)
            {
                // A failure in the three calls returns null, as a failed upload or end call does
                // above, so a caller cannot tell a cancelled upload from a failed one; a record
                // inserted before the failure is left in place, inactive.
                x.ToString();
            }
            return null;
        }


    }


}
