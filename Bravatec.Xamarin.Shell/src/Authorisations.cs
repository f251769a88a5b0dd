namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// An authorisation (checklist item) the user's groups hold.
    /// </summary>
    public class Authorisations
    {
        public decimal AuthorisationId { get; set; }
    }
}
