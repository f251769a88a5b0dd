namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// One group of the user's authorisations (v1): its child groups and items, drawn with the
    /// evidence lists of the top-level page.
    /// </summary>
    public class UserAuthorisations : AuthorisationsPage
    {
        public UserAuthorisations(DataManager dataManager, AuthorisationsPage ParentPage, string s_AuthGroupId, string s_AuthGroup, int i_ParentGroupId)
            : base(dataManager, 0)
        {
            p_Lists = ParentPage;
            s_Parent = i_ParentGroupId.ToString();
            s_GroupId = s_AuthGroupId;
            Title = s_AuthGroup;
        }
    }
}
