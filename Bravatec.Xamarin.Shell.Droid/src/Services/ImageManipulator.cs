/*
 * Registers two Android services with the Xamarin.Forms dependency service. ImageManipulator
 * decodes the image bytes with SkiaSharp, draws them turned onto a new bitmap sized for the turn,
 * and encodes that bitmap as a full-quality JPEG. FileStorage reads a file's bytes in one call.
 */
using System.IO;
using Bravatec.Xamarin.Shell.Classes.Interfaces;
using SkiaSharp;
using Xamarin.Forms;

[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.ImageManipulator))]
[assembly: Dependency(typeof(Bravatec.Xamarin.Shell.Droid.FileStorage))]
namespace Bravatec.Xamarin.Shell.Droid
{
    /// <summary>Rotates an image, returned as a JPEG.</summary>
    public class ImageManipulator : IImageManipulator
    {
        public byte[] RotateFromBytes(byte[] image, float degrees)
        {
            using (var bitmap = SKBitmap.Decode(image))
            {
                // Any angle that is not a multiple of 180 swaps the sides, e.g. 90 degrees on a
                // 640x480 image gives a 480x640 bitmap.
                bool turned = degrees % 180 != 0;
                using (var rotated = new SKBitmap(turned ? bitmap.Height : bitmap.Width, turned ? bitmap.Width : bitmap.Height))
                {
                    using (var canvas = new SKCanvas(rotated))
                    {
                        // Moves the origin to the new bitmap's centre, rotates about it, then
                        // shifts back by half the source size, so the source's centre lands on the
                        // new centre.
                        canvas.Translate(rotated.Width / 2f, rotated.Height / 2f);
                        canvas.RotateDegrees(degrees);
                        canvas.Translate(-bitmap.Width / 2f, -bitmap.Height / 2f);
                        canvas.DrawBitmap(bitmap, 0, 0);
                    }
                    using (var data = rotated.Encode(SKEncodedImageFormat.Jpeg, 100))
                        return data.ToArray();
                }
            }
        }
    }

    public class FileStorage : IFileStorage
    {
        public byte[] ReadAllBytes(string filePath) => File.ReadAllBytes(filePath);
    }
}
