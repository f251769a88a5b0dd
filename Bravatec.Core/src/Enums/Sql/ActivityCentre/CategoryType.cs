/*
 * Activity centre categories, made of base kinds plus underscore-named variants of them such as
 * Course_Allocation, CoffeeChats_Invited and ChecklistItem_Signedoff. Values 26, 27, 31 and 32 are
 * skipped, and no member is zero, so default(CategoryType) matches no name.
 */
namespace Bravatec.Core.Enums.Sql.ActivityCentre {
	public enum CategoryType {
		Welcome = 1,
		Course = 2,
		Course_Allocation = 3,
		Course_Reset = 4,
		Welcome_FirstTime = 5,
		Welcome_WelcomeBack = 6,
		Welcome_Welcometoactivitycentre = 7,
		Survey = 8,
		ChecklistItem = 9,
		Appraisal = 10,
		Library = 11,
		News = 12,
		Events = 13,
		CoffeeChats = 14,
		Survey_Allocation = 15,
		ChecklistItem_Allocation = 16,
		Appraisal_Allocation = 17,
		Library_Allocation = 18,
		News_Allocation = 19,
		Events_Allocation = 20,
		CoffeeChats_Invited = 21,
		CoffeeChats_Accepted = 22,
		CoffeeChats_Rejected = 23,
		LibraryCategory = 24,
		LibraryCategory_Allocation = 25,
		Appraisal_UpdatedbyManager = 28,
		Appraisal_UpdatedbyTeamMember = 29,
		ChecklistItem_Signedoff = 30,
		Course_Certificate = 33,
		/// <summary>
		/// Allocation, at 34, is a separate member from the per-kind variants such as
		/// Course_Allocation and News_Allocation.
		/// </summary>
		Allocation = 34,
		Adhoc = 35,
		Adhoc_Notification = 36,
		Administration = 37,
		Administration_CourseUpgrade = 38,
		News_TagArticle = 39,
		News_TagComment = 40,
		Discover = 41,
		Discover_ForYouShared = 42
	}
}
