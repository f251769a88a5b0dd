// Stands in for PCLStorage: folders and files on the real file system; local storage is the
// device's data folder.
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    public enum FileAccess { Read, ReadAndWrite }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default);
    }

    public class FileSystem : IFileSystem
    {
        public static IFileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new Folder(Bravatec.Stubs.Device.DataFolder);

        /// <summary>Null when there is no such folder.</summary>
        public Task<IFolder> GetFolderFromPathAsync(string path, CancellationToken cancellationToken = default) =>
            Task.FromResult<IFolder>(Directory.Exists(path) ? new Folder(path) : null);
    }

    /// <summary>
    /// Here and in FileEntry the cancellation tokens are ignored and the work runs synchronously,
    /// whereas PCLStorage's folder and file methods check the token and throw
    /// OperationCanceledException once it is cancelled.
    /// </summary>
    class Folder : IFolder
    {
        public Folder(string path) { Path = path; Name = System.IO.Path.GetFileName(path.TrimEnd('/')); }
        public string Name { get; }
        public string Path { get; }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException("File does not exist: " + path, path);
            return Task.FromResult<IFile>(new FileEntry(path));
        }
    }

    public class FileEntry : IFile
    {
        public FileEntry(string path) { Path = path; Name = System.IO.Path.GetFileName(path); }
        public string Name { get; }
        public string Path { get; }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path, Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }
}
