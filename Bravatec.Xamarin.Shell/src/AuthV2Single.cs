/*
 * Declares the state of one part of the AuthV2Single page: data lists, layout and input controls,
 * view flags and fields for file upload progress. Only the overlay controller property contains
 * logic. Every other member is a field, and most lists are created empty so they start non-null.
 */
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Controls;
using Bravatec.Xamarin.Forms.Menu;
using PCLStorage;
using System.Collections.Generic;
using Xamarin.Forms;
using Resources = Bravatec.Core.Models.Sql.Tables.Resources;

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

        public bool b_ManagerView;

        public bool b_EmployeeView;

        Label lbl_Title;
        Label lbl_Status;

        BoxView bv_Outer;

        BoxView bv_Inner;

        List<Resources> l_ResourcesConfig = new List<Resources>();

        List<AuthActivity> l_AuthActivities = new List<AuthActivity>();

        List<int> l_ResourceIds = new List<int>();

        int i_ResourceCount;

        StackLayout sl_Resources;
        StackLayout sl_Activity;

        Checkbox sw_SelfAuth;

        Checkbox sw_NAAuth;

        Resources r_ClickedResource;

        GenericLink gl_Clicked;

        List<Generic_Dependency> l_DependencyItems = new List<Generic_Dependency>();

        List<AuthorisationAssignV2> l_DrawnAuthorisationsList = new List<AuthorisationAssignV2>();

        List<AuthorisationAssignComment> l_AllComments = new List<AuthorisationAssignComment>();

        ILoadingOverlayControl _overlayController;
        public ILoadingOverlayControl OverlayController
        {
            get
            {
                // The first read asks the Xamarin.Forms DependencyService for the platform
                // ILoadingOverlayControl and caches it in the backing field, so later reads reuse
                // that instance. If the lookup returns null, the next read tries again.
                return _overlayController ?? (_overlayController = DependencyService.Get<ILoadingOverlayControl>());
            }
        }

        bool b_UploadEvidence = false;

        /// <summary>
        /// Starts true, unlike the other flags here, which default to false.
        /// </summary>
        public bool b_AllResourcesViewed = true;

        bool b_EvidenceStillNeeded;

        bool EvidenceType;

        AuthsV2Main ParentPage;

        string s_Comment = "";

        Grid g_Activity;

        ActivityIndicator ai_CommentSaving;

        /// <summary>
        /// Readonly, so it can be assigned only in a field initializer or a constructor of this
        /// class.
        /// </summary>
        readonly ISettingsManager ism;

        bool ManagerOnly;
        public AuthMU MultiUser;

        bool b_AuthorisedSinceCall = false;
        /// <summary>
        /// Unlike the lists above, this list and the upload lists below have no initializer and
        /// stay null until assigned.
        /// </summary>
        List<IFile> _filesToRemoveOnAppearing;
        List<FileUpload> fileUploads;
        bool isUploading;
        FileUpload _currentFileUpload;
        List<byte> l_BytesToUpload;
        int i_CurrentChunkNo;
        int i_UploadChunkSize;
        List<NewIdObj> documentId;

        // the activity entry and comment controls that the evidence and comment handlers act on
        AuthActivity Entry;
        Grid g_Parent;
        Label lbl_Child;
        EditorAutoHeight e_Edit;
        Button btn_Cancel;
        Button btn_SaveChanges;
        CachedImageExtended editComment;
        CachedImageExtended img_Delete;
    }
}
