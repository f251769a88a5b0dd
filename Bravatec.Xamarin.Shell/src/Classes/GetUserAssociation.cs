namespace Bravatec.Xamarin.Shell.Classes
{
    /// <summary>
    /// The user a sign-in token belongs to (/v1/account/user/association).
    /// </summary>
    public class GetUserAssociation
    {
        public long? User_Id { get; set; }
    }
}
