using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using FFImageLoading;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.SimpleAudioPlayer;
using SkiaSharp;
using System.Collections.Generic;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls.Device;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.AppCenter;

namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// AuthApp Page
    /// </summary>
    public partial class AuthV2Single : MenuContainerPage
    {
        DataManager dataManager;
        AuthorisationAssignV2 currentAuthAssign;

        Grid g_Main;

        bool b_ManagerView;

        bool b_EmployeeView;

        Label lbl_Title;
        Label lbl_Status;

        BoxView bv_Outer;

        BoxView bv_Inner;

        List<Resources> l_ResourcesConfig;

        List<AuthActivity> l_AuthActivities;

        List<int> l_ResourceIds;

        int i_ResourceCount;

        StackLayout sl_Resources;
        StackLayout sl_Activity;

        Checkbox sw_SelfAuth;

        Checkbox sw_NAAuth;

        Resources r_ClickedResource;

        GenericLink gl_Clicked;

        List<Generic_Dependency> l_DependencyItems;

        List<AuthorisationAssignV2> l_DrawnAuthorisationsList;

        List<AuthorisationAssignComment> l_AllComments;

        ILoadingOverlayControl _overlayController;
        /// <summary>
        /// Callers should use this property rather than the backing field, which stays null until
        /// the first read.
        /// </summary>
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // The service is resolved on first access and cached in the field, so later reads
                // reuse the same instance. If the lookup returns null, nothing is cached and every
                // later read looks it up again.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        bool b_UploadEvidence;

        bool b_AllResourcesViewed;

        bool b_EvidenceStillNeeded;

        bool EvidenceType;

        AuthsV2Main ParentPage;

        string s_Comment;

        Grid g_Activity;

        ActivityIndicator ai_CommentSaving;

        readonly ISettingsManager ism;

        bool ManagerOnly;
        AuthMU MultiUser;

        bool b_AuthorisedSinceCall;
        List<IFile> _filesToRemoveOnAppearing;
        List<FileUpload> fileUploads;
        bool isUploading;
        FileUpload _currentFileUpload;
        List<byte> l_BytesToUpload;
        int i_CurrentChunkNo;
        int i_UploadChunkSize;
        List<NewIdObj> documentId;
    }
}
