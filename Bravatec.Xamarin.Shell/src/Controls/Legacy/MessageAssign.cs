namespace Bravatec.Xamarin.Shell.Controls.Legacy
{
    /// <summary>
    /// A recipient of a message.
    /// </summary>
    public class MessageAssign
    {
        public string FirstName { get; set; }
        public int MultiUserId { get; set; }
        public string Surname { get; set; }
    }
}
