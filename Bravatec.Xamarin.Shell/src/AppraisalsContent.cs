/*
 * Builds the appraisal form page for one assignment and works out what the signed-in user may
 * edit. The constructor compares the current multi-user id with the assignment's employee, manager
 * and line manager ids. It reads the appraisal status and end flag to set the edit permissions,
 * then builds the root grid and assigns it as page content. It then calls LoadAppraisalsIntro
 * without awaiting it. That method fetches the introduction text and sign-off link from the API,
 * stores them on the shared assignment object and fields, then draws the intro and loads the rest
 * of the appraisal data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Bravatec.Xamarin.Shell.ModelView;
using FFImageLoading.Forms;
using Newtonsoft.Json;
using Plugin.DownloadManager;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media.Abstractions;
using PCLStorage;
using Plugin.Permissions;
using Xamarin.Essentials;
using Xamarin.Forms;

using ActivityIndicator = Xamarin.Forms.ActivityIndicator;
using Application = Xamarin.Forms.Application;
using Environment = System.Environment;
using File = System.IO.File;
using Picker = Xamarin.Forms.Picker;
using Switch = Xamarin.Forms.Switch;
using FileAccess = PCLStorage.FileAccess;
using Task = System.Threading.Tasks.Task;
using TaskStatus = Plugin.DownloadManager.Abstractions.TaskStatus;
using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Label = Xamarin.Forms.Label;
using Plugin.Media;
using Color = Xamarin.Forms.Color;
using AppraisalAnswers = Bravatec.Core.Models.Sql.Tables.AppraisalAnswers;
using AppraisalQuestions = Bravatec.Core.Models.Sql.Tables.AppraisalQuestions;
using AppraisalSections = Bravatec.Core.Models.Sql.Tables.AppraisalSections;

namespace Bravatec.Xamarin.Shell
{
	public partial class AppraisalsContent : MenuContainerPage
	{
		/// <summary>
		/// Resolved through DependencyService on first read and cached in _overlayController, so
		/// later reads reuse the same instance.
		/// </summary>
		public ILoadingOverlayControl OverlayController => _overlayController 
		                                                   ?? (_overlayController
			                                                   = DependencyService.Get<ILoadingOverlayControl>());

		private ILoadingOverlayControl _overlayController;

		public bool					b_LORVITIXUser;

		DataManager					DataManager;

		private Grid	gr_Intro						   = new Grid();
		StackLayout		sl_AppraisalSections,
						sl_AppraisalQuestions;

		ActivityIndicator			ai_Loading;

		Color						c_AlternatingRowColour;

		private List<AppraisalSections>				l_AppraisalSections;
		private List<AppraisalQuestions>			l_AppraisalQuestions;
		private List<AppraisalAnswers>				l_AllAnswers,
													l_AppraisalAnswers,
													l_PreviousEmployeeAnswers,
													l_PreviousManagerAnswers;
		/// <summary>
		/// Starts empty and is allocated at construction, unlike the other answer lists, which stay
		/// null until assigned.
		/// </summary>
		private List<AppraisalAnswers>				l_UpdatedAppraisalAnswers = new List<AppraisalAnswers>();
		AppraisalAnswers							aa_LinkedEmployeeAnswer,
													aa_LinkedManagerAnswer;
		internal
		List<AppraisalObjectives>					l_AppraisalObjectives;
		private List<AppraisalObjectives>			l_UpdatedAppraisalObjectives = new List<AppraisalObjectives>(); 
		private string s_EmployeeLabel = "Employee: ";
		private string s_ManagerLabel = "Manager: ";
		private string s_LineManagerLabel = "Line Manager: ";

		internal
		AppraisalAssignView							aav_Assign;
		AppraisalObjectives							ao_ObjectiveData;

		ScrollView						sv_AppraialsScroller, sv_AppQuestionsScroller;

		private bool					b_EmployeeEdit, b_ManagerEdit, b_Mandatory, b_ReadOnly,
										b_UserEmployee, b_UserManager,b_LineManagerEdit, 
										b_UserLineManager,  b_AppraisalEndDatePassed,
										b_UserManagerOnly, b_HideWindow = true;
		private string					s_AppraisalStatus;
		private string					s_EmployeeAnswer;
		private string					s_ManagerAnswer;
		private string					s_ManagerOverallStarsRating;
		private string					UserType;

		private GenericLink gl_SignOffProcess = new GenericLink();
		
		StackLayout sl, 
					sp_EmpStars, 
					sp_ManStars, 
					stl_ObjectivePanel, 
					stl_ObjectiveCommentsPanel,
					sp_EmpNumbers, 
					sp_ManNumbers,
					sp_EmpNumberContainer,
					sp_ManNumberContainer, 
					sp_EmpStarsAvg, 
					sp_ManStarsAvg,
					sp_EmpNumberAvgContainer, 
					sp_ManNumberAvgContainer, 
					sp_EmpNumbersAvg, 
					sp_ManNumbersAvg;

		Label		lbl_EmpStarDesc,
					lbl_ManStarDesc,
					lbl_EmpNumberDesc,
					lbl_ManNumberDesc,
					lbl_EmpNumberRating,
					lbl_ManNumberRating;

		TapGestureRecognizer		tap_DescriptionAndroid = new TapGestureRecognizer();
		TapGestureRecognizer		tap_PastDocuments = new TapGestureRecognizer();
		
		Button						btn_SenderUploading = new Button();

		List<Documents> l_AssignDocuments = new List<Documents>();
		/// <summary>
		/// Each pair holds a nullable int key and an int value; the constructor adds four fixed
		/// pairs.
		/// </summary>
		List<KeyValuePair<int?, int>> l_SectionsToEnableSubmit = new List<KeyValuePair<int?, int>>();
		List<int> l_NineBoxReadOnly = new List<int>();
		AppraisalQuestions aq_Current;
		Grid g_Intro, g_ObjectiveContainer, g_ActionsPast, g_ActionsFuture, g_Measures, g_Support, g_CompletionDate,
			 g_CompletionType, g_TargetCompletionDate, g_ActualCompletionDate, g_Complete, g_EmpObjComments,
			 g_ManObjComments, g_Status, g_EmployeeNumberRating, g_ManagerNumberRating, g_EmployeeNumberRatingAvg,
			 g_ManagerNumberRatingAvg;

		Label lbl_IntroTitle, lbl_ActionsPast, lbl_ActionsFuture, lbl_Measures, lbl_Support, lbl_CompletionDate, lbl_Target,
			  lbl_ActualCompletionDate, lbl_Complete,lbl_CompletionType;

		EditorAutoHeight  ed_ActionsPast, ed_ActionsFuture, ed_Measures, ed_Support, ed_EmpObjComments, 
						  ed_ManObjComments;
		private DatePicker dp_CompletionDate, dp_TargetCompletionDate, dp_ActualCompletionDate;
		
		private Grid g;
		private Switch		sw_Complete;
		private double		d_ValSlider;
		private double		d_ManValSlider;
		/// <summary>
		/// Read once when the page object is created, from the main page's width at that moment,
		/// and not refreshed afterwards.
		/// </summary>
		private double screenWidth = Application.Current.MainPage.Width;

		private bool b_GenericConfigAdminUser, b_LORDATIXManagerOnly, b_CopyOf;
		Button btn_AutoSave, btn_Submit, btn_Save, btn_Complete;
		int i_SectionClicked;
		private FileUpload _currentFileUpload;
		private bool isUploading;
		private bool SpamSections;
		private int i_AutoSaveSection;
		/// <summary>
		/// The aav argument is stored by reference, so later changes to aav_Assign, such as
		/// ManagerAnswerMuid and Introduction, also show on the caller's object.
		/// </summary>
		public AppraisalsContent(DataManager	dataManager, int	Muid, string	User, AppraisalAssignView aav) : base(false)
		{
			DataManager		=	dataManager;
			
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);
			aav_Assign = aav;
			s_AppraisalStatus = aav.AppraisalStatus;

			UserType = User;

			if (DataManager.Options.BrandingName == "Harborview")
			{	
				Title = aav.Title;
			}
			

			// Each role flag is set independently, so one user can hold several roles if their id
			// matches more than one assignment id.
			b_UserEmployee = DataManager.MultiUser.MultiUserId == aav_Assign.EmployeeMultiUserId;
			b_UserManager = DataManager.MultiUser.MultiUserId == aav_Assign.ManagerMultiUserId;
			b_UserLineManager = DataManager.MultiUser.MultiUserId == aav_Assign.LineManagerMultiUserId;

			// Both flags depend on hard-coded id values, so they are true only for those exact
			// combinations.
			b_LORDATIXManagerOnly = dataManager.MultiUser.MultiId == 29517 && aav_Assign.AppraisalId == 384;
			b_LORVITIXUser = dataManager.MultiUser.MultiId == 93227;

			l_SectionsToEnableSubmit.Add(new KeyValuePair<Int32?, int>(458, 2745));
			l_SectionsToEnableSubmit.Add(new KeyValuePair<Int32?, int>(468, 2811));
			l_SectionsToEnableSubmit.Add(new KeyValuePair<int?, int>(1012, 6353));
			l_SectionsToEnableSubmit.Add(new KeyValuePair<int?, int>(1013, 6357));

			// A zero ManagerAnswerMuid is replaced with the assigned manager's id.
			if (aav_Assign.ManagerAnswerMuid == 0)
			{
				aav_Assign.ManagerAnswerMuid = aav_Assign.ManagerMultiUserId;
			}

			if (DataManager.Options.BackgroundImage != null)
			{
				BackgroundImageSource = DataManager.Options.BackgroundImage;
			}

			NavigationPage.SetHasBackButton(this, DataManager.Options.ShowNavbarButtons);
			NavigationPage.SetHasNavigationBar(this, DataManager.Options.ShowNavBarMenu);

			// If AppraisalEnded is null, b_AppraisalEndDatePassed keeps its default of false; only
			// a value of 1 sets it to true.
			if (aav_Assign.AppraisalEnded.HasValue)
				{
					if (aav_Assign.AppraisalEnded == 1)
					{
						b_AppraisalEndDatePassed = true;
					}
					else
					{
						b_AppraisalEndDatePassed = false;
					}
				}
				// The alert is not awaited, so the constructor carries on and builds the page
				// while the alert is shown.
				if (aav_Assign.AppraisalStatus == "Complete" || b_AppraisalEndDatePassed)
			{
				DisplayAlert("Appraisal has closed", "This appraisal can no longer be edited", "OK");
			}

			// Each edit flag is set only for the matching User string and only when the appraisal
			// has not ended. For example, User "Employee" with status "Awaiting Employee" sets
			// b_EmployeeEdit.
			if (User == "Employee")
			{
				if (aav.AppraisalStatus.Contains("Employee") || aav.AppraisalStatus == "Awaiting Both")
				{
					if (!b_AppraisalEndDatePassed)
					{
						b_EmployeeEdit = true;
					}
				}
			}

			if (User == "Manager")
			{
				// The "Line" exclusion stops a status such as "Awaiting Line Manager" from
				// granting manager edit, because that status also contains "Manager". "Awaiting
				// Both" grants edit to both employee and manager.
				if ((aav.AppraisalStatus.Contains("Manager") && !aav.AppraisalStatus.Contains("Line"))
					||
					aav.AppraisalStatus == "Awaiting Both")
				{
					if (!b_AppraisalEndDatePassed)
					{
						b_ManagerEdit = true;
					}
				}
			}

			if (User == "LineManager")
			{
				// Lowercasing and removing spaces makes "Awaiting Line Manager" and "LineManager"
				// both match "linemanager".
				if (aav.AppraisalStatus.ToLower().Replace(" ", "").Contains("linemanager"))
				{
					if (!b_AppraisalEndDatePassed)
					{
						b_LineManagerEdit = true;
					}
				}
			}

			BackgroundColor = DataManager.Options.PageBackground;
			Padding = 0;

			// This local g is separate from the g field. Its first row is sized to its content and
			// its second row takes the remaining height.
			Grid	g	=	new Grid { RowSpacing = 0,ColumnSpacing = 0, Padding = 0, BackgroundColor = c_AlternatingRowColour };

			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			
			// The image is added before g into the same cell of an outer grid, so it is drawn
			// behind the content and fills the page through AspectFill.
			if (dataManager.Options.PageBackgroundImageSource != null)
			{
				Grid	g_BackgroundImageSource	=	new Grid();
			
				g_BackgroundImageSource.Children.Add(new Image
				{
					Source = dataManager.Options.PageBackgroundImageSource,
					Aspect = Aspect.AspectFill
				});
				g_BackgroundImageSource.Children.Add(g);
				Content = g_BackgroundImageSource;
			}
			else
			{
				Content = g;
			}
			// Because LoadAppraisalsIntro is async void, the constructor returns before the intro
			// data arrives and the page is populated later.
			LoadAppraisalsIntro(g);
		}

		private async void LoadAppraisalsIntro(Grid g_Main)
		{
			try
			{
				// Item1 is used as the success flag and Item2 as the payload. When Item1 is false,
				// the intro and sign-off link keep their existing values.
				var Res = await DataManager.api.CallApiAsync<IntroSignOffProcess
				>($"/v1/appraisals/IntroductionAndSignOffProcess?AppraisalId={aav_Assign.AppraisalId}");

				if (Res.Item1)
				{
					if (Res.Item2?.gn_Note != null)
					{
						aav_Assign.Introduction = Res.Item2?.gn_Note.Note;
					}

					// Only the last link in the list is kept. With an empty list,
					// gl_SignOffProcess stays the empty GenericLink set by its field initialiser.
					if (Res.Item2.l_Links.Count > 0)
					{
						gl_SignOffProcess = Res.Item2.l_Links.Last();
					}
				}
			}
			catch (Exception e)
			{
				// Any exception from the call or from reading its result is reported through
				// APIFaultMessage with this label, and loading then carries on.
				DataManager.APIFaultMessage("Appraisals/IntroSignOffProcess");
			}
			// DrawIntro and GetAppraisalData run after the API call whether it succeeded or
			// failed, so the intro is drawn with whatever introduction text was fetched or was
			// already set.
			DrawIntro(g_Main);
			GetAppraisalData();
		}
	}
}
