/*
 * A data holder pairing an integer id and status with a description.
 */
namespace Bravatec.Xamarin.Shell
{
    class MailingAddress
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int Status { get; set; }
    }
}
