namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A message to send to one user, or to an email address when EmailAddress is set.
    /// </summary>
    public class MessageConfiguration
    {
        public string Body { get; set; }
        public string Email { get; set; }
        public bool EmailAddress { get; set; }
        public string Subject { get; set; }
        public int ToMultiUserId { get; set; }
    }
}
