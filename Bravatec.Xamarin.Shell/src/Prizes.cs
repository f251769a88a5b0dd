namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A prize that can be claimed with miles.
    /// </summary>
    public class Prizes
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Cost { get; set; }
        public string ImageUrl { get; set; }
    }
}
