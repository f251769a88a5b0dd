namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A category of pathway items.
    /// </summary>
    public class PathwayCategory
    {
        public int Id { get; set; }
        public string Description { get; set; }
    }
}
