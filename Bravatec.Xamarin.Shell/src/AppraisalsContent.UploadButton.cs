/*
 * Lets the user choose a photo or file and, when one is chosen, shows the loading indicator and
 * passes it to the upload call.
 */
using System;
using Xamarin.Forms;
using Bravatec.Xamarin.Forms;
using Bravatec.Xamarin.Forms.Menu;
using Xamarin.Essentials;
using Bravatec.Xamarin.Shell.Controllers;
using SlideOverKit;
using Plugin.Media;
using Plugin.Calendars;
using static Plugin.Calendars.CalendarRecurrence;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Bravatec.Core;
using Newtonsoft.Json;



namespace Bravatec.Xamarin.Shell {
	public partial class AppraisalsContent : Bravatec.Xamarin.Forms.Menu.MenuContainerPage {
		#region Elements & Variables

		#endregion Elements & Variables

		#region UploadButton


		private async void UploadButton() {
			var fu = await MediaController.GetFileUserActionAsync(DataManager, "Photos", "Files");
			// A null result ends the action here, without showing the indicator or starting an
			// upload.
			if (fu != null) {
				this.ai_Loading.IsVisible = true;
				this.ai_Loading.IsRunning = true;
				// The indicator is switched on before this call so it is visible while
				// UploadFileApi runs; the call is not awaited here.
				UploadFileApi(fu);
			}
		}

		#endregion UploadButton
	}

}
