namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A course a single user may take, with its status.
    /// </summary>
    public class SingleUsersValidUsers_View
    {
        public string CurrentStatus { get; set; }
        public double PercentageComplete { get; set; }
        public int ProductId { get; set; }
    }
}
