namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// An authorisation group (folder) of the signed-in user's checklists.
    /// </summary>
    public class AuthorisationGroups
    {
        public decimal AuthorisationGroupId { get; set; }
        public string Description { get; set; }
        public int? DisplayOrder { get; set; }
        public int Expired { get; set; }
        public decimal ParentGroupId { get; set; }
    }
}
