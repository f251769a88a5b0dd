/*
 * Declares platform hooks for rotating image bytes by degrees and reading a file's bytes.
 */
namespace Bravatec.Xamarin.Shell.Classes.Interfaces
{
    public interface IImageManipulator
    {
        byte[] RotateFromBytes(byte[] image, float degrees);
    }
    public interface IFileStorage
    {
        byte[] ReadAllBytes(string filePath);
    }
}
