
/*
 * Sorts a URL or path string into a FileType by its extension. The text is lower-cased and
 * everything from the first '?' on is cut off before the suffix checks run, so 'Photo.JPG?v=2'
 * yields Image.
 */
namespace Bravatec.Xamarin.Shell
{
    public static class FileTypeExtentions
    {
        public static FileType GetFileType(this string Url)
        {
            var url = Url.ToLower();
            if (url.Contains("?"))
            {
                url = url.Substring(0, url.IndexOf("?"));
            }

            if (url.EndsWith(".png") || url.EndsWith(".jpg") || url.EndsWith(".jpeg") || url.EndsWith(".gif"))
                return FileType.Image;
            if (url.EndsWith(".mp4") || url.EndsWith(".avi") || url.EndsWith(".mov"))
                return FileType.Video;
            if (url.EndsWith(".pdf"))
                return FileType.Pdf;
            if (url.EndsWith(".doc") || url.EndsWith(".docx"))
                return FileType.Docs;
            if (url.EndsWith(".xls") || url.EndsWith(".xlsx"))
                return FileType.Excel;
            if (url.StartsWith("http"))
                return FileType.Url;
            return FileType.Other;
        }
    }
}
