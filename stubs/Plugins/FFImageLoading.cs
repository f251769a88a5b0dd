// Stands in for Xamarin.FFImageLoading.Forms and Xamarin.FFImageLoading.Svg.Forms: cached images are
// plain Xamarin.Forms images; SVG sources give the SVG's bytes as a stream image source.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        /// <summary>
        /// These three values are only stored and the image is shown at full size, unlike
        /// FFImageLoading, which decodes the image scaled down to them or to the view's size.
        /// </summary>
        public double DownsampleWidth { get; set; }
        public double DownsampleHeight { get; set; }
        public bool DownsampleToViewSize { get; set; }

        /// <summary>Loads the source again.</summary>
        public void ReloadImage()
        {
            var source = Source;
            Source = null;
            Source = source;
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : FFImageLoading.Forms.CachedImage { }

    /// <summary>An SVG from an embedded resource, a file or a url; missing art gives a blank SVG.</summary>
    public class SvgImageSource : StreamImageSource
    {
        const string Blank = "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"1\" height=\"1\"/>";
        static readonly HttpClient http = new HttpClient();
        readonly string name;

        SvgImageSource(string name, Func<Task<Stream>> open)
        {
            this.name = name;
            Stream = async token => await open().ConfigureAwait(false) ?? new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Blank));
        }

        /// <summary>
        /// Here and in FromFile and FromUri the vector size and the replacement map are ignored and
        /// the bytes are passed on unchanged, unlike FFImageLoading, which renders the SVG at that
        /// size after replacing each key of the map in its text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static SvgImageSource FromResource(string resource, Assembly resolvingAssembly = null, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, System.Collections.Generic.Dictionary<string, string> replaceStringMap = null)
        {
            var caller = resolvingAssembly ?? Assembly.GetCallingAssembly();
            return new SvgImageSource("resource:" + resource, () => Task.FromResult(
                caller.GetManifestResourceStream(resource)
                ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && a.GetManifestResourceNames().Contains(resource)).Select(a => a.GetManifestResourceStream(resource)).FirstOrDefault()));
        }

        public static SvgImageSource FromFile(string file, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, System.Collections.Generic.Dictionary<string, string> replaceStringMap = null) =>
            new SvgImageSource("file:" + file, () => Task.FromResult<Stream>(File.Exists(file) ? File.OpenRead(file) : null));

        public static SvgImageSource FromUri(Uri uri, int vectorWidth = 0, int vectorHeight = 0, bool useDipUnits = true, System.Collections.Generic.Dictionary<string, string> replaceStringMap = null) =>
            new SvgImageSource("uri:" + uri, async () =>
            {
                try { return new MemoryStream(await http.GetByteArrayAsync(uri).ConfigureAwait(false)); }
                catch (HttpRequestException) { return null; }
            });

        public override string ToString() => "svg " + name;
    }
}

// Namespaces the app imports without using anything from them.
namespace FFImageLoading.Cache { internal static class Imported { } }
namespace FFImageLoading.Extensions { internal static class Imported { } }
namespace FFImageLoading.Transformations { internal static class Imported { } }
namespace FFImageLoading.Work { internal static class Imported { } }
