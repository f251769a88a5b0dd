
/*
 * A data holder for one resource: description, integer order, type, url, thumbnail url and an
 * active flag.
 */
namespace Bravatec.Xamarin.Shell
{
    public class ResourcesJson
    {
        public string Description { get; set; }
        public int Order { get; set; }
        public string Type { get; set; }
        public string Url { get; set; }
        public string ThumbnailUrl { get; set; }
        public bool Active { get; set; }
    }
}
