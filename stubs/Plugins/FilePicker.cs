// Stands in for Xamarin.Plugin.FilePicker: picking a file hands back the newest file in the
// device's gallery folder; an empty gallery is a cancelled pick (null).
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    class FilePickerImplementation : IFilePicker
    {
        public Task<FileData> PickFile()
        {
            var path = Bravatec.Stubs.Device.NewestInGallery();
            return Task.FromResult(path == null ? null : new FileData(path, Path.GetFileName(path)));
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }

    public class FileData
    {
        public FileData(string filePath, string fileName) { FilePath = filePath; FileName = fileName; }
        public string FilePath { get; }
        public string FileName { get; }
        public byte[] DataArray => File.ReadAllBytes(FilePath);
        public Stream GetStream() => File.OpenRead(FilePath);
    }
}
