
namespace Bravatec.Xamarin.Shell
{
    /// <summary>
    /// A library resource found by a search or the trending list, with its view counts.
    /// </summary>
    public class MIRIVOSearchBookshelfResult
    {
        public int Active { get; set; }
        public int AllTime { get; set; }
        public string Description { get; set; }
        public string Filename { get; set; }
        public int Last1Day { get; set; }
        public int Last30Days { get; set; }
        public int Last365Days { get; set; }
        public int Last7Days { get; set; }
        public int ResourceId { get; set; }
        public string ResourceType { get; set; }
        public int? ThumbnailResourceId { get; set; }
    }
}
