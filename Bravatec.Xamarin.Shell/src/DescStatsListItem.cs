using Xamarin.Forms;

namespace Bravatec.Xamarin.Shell
{    
	public class DescStatsListItem : ParentMIRIVOCombinedDescendants
	{
		public string Name
		{
			get { return NameText; } 
		}

		public string PositionAndSite
		{
			// Joined with a comma and space, so a null Position or Site leaves just the other
			// value after or before ", ".
			get { return Position + ", " + Site; }
		}

		public string FontFamily { get; set; }

		public string FontFamilyBold { get; set; }

		public string FontFamilyLight { get; set; }

		/// <summary>
		/// Gets or sets the size of the font.
		/// </summary>
		/// <value>The size of the font.</value>
		public double FontSize { get; set; }

		/// <summary>
		/// Grid column widths for the progress bar segments, one per course state; star widths
		/// share the row in proportion.
		/// </summary>
		public GridLength FailedCourseWidth { get; set; }
		public GridLength InProgressCourseWidth { get; set; }
		public GridLength CompleteCourseWidth { get; set; }
		public GridLength NotStartedCourseWidth { get; set; }

		/// <summary>
		/// These flags have no matching flag for not started courses, though a width exists for
		/// them.
		/// </summary>
		public bool ShowFailedCourses { get; set; }

		public bool ShowInProgressCourses { get; set; }

		public bool ShowCompleteCourses { get; set; }

		/// <summary>
		/// Gets or sets the failed courses corner radius.
		/// </summary>
		/// <value>The failed courses corner radius.</value>
		public CornerRadius FailedCoursesCornerRadius { get; set; }

		/// <summary>
		/// Gets or sets the in progress courses corner radius.
		/// </summary>
		/// <value>The in progress courses corner radius.</value>
		public CornerRadius InProgressCoursesCornerRadius { get; set; }

		/// <summary>
		/// Gets or sets the complete courses corner radius.
		/// </summary>
		/// <value>The complete courses corner radius.</value>
		public CornerRadius CompleteCoursesCornerRadius { get; set; }
	}
}
