namespace Bravatec.Xamarin.Shell.Classes
{
    /// <summary>
    /// A session the device keeps for a signed-in user.
    /// </summary>
    public class UserSessionStorage
    {
        public int Id { get; set; }
        public string Session { get; set; }
    }
}
