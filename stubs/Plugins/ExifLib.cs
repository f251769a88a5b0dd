// Stands in for ExifLib: reads the EXIF orientation of a JPEG (APP1 "Exif" segment, TIFF IFD0 tag 0x0112).
using System.IO;

namespace ExifLib
{
    public enum ExifOrientation { Undefined = 0, TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4, LeftTop = 5, RightTop = 6, RightBottom = 7, LeftBottom = 8 }

    public class JpegInfo
    {
        public bool IsValid { get; internal set; }
        public ExifOrientation Orientation { get; internal set; }
    }

    public static class ExifReader
    {
        /// <summary>IsValid is false for data that is not a JPEG; Orientation is Undefined when the image has none.</summary>
        public static JpegInfo ReadJpeg(Stream stream)
        {
            var info = new JpegInfo();
            var data = new BinaryReader(stream);
            if (stream.ReadByte() != 0xFF || stream.ReadByte() != 0xD8)
                return info;
            info.IsValid = true;
            while (stream.ReadByte() == 0xFF)
            {
                int marker = stream.ReadByte();
                if (marker == 0xD9 || marker == 0xDA || marker < 0)
                    break;
                int length = (stream.ReadByte() << 8) | stream.ReadByte();
                var segment = data.ReadBytes(length - 2);
                if (marker == 0xE1 && segment.Length > 14 && System.Text.Encoding.ASCII.GetString(segment, 0, 4) == "Exif")
                {
                    // Only the orientation is read, and parsing stops here; ExifLib's JpegInfo
                    // also fills other fields, such as width and height.
                    info.Orientation = Orientation(segment, 6);
                    break;
                }
            }
            return info;
        }

        static ExifOrientation Orientation(byte[] b, int tiff)
        {
            bool little = b[tiff] == 'I';
            int U16(int i) => little ? b[i] | b[i + 1] << 8 : b[i] << 8 | b[i + 1];
            int U32(int i) => little ? U16(i) | U16(i + 2) << 16 : U16(i) << 16 | U16(i + 2);
            int ifd = tiff + U32(tiff + 4);
            if (ifd + 2 > b.Length)
                return ExifOrientation.Undefined;
            for (int n = U16(ifd), e = ifd + 2; n > 0 && e + 12 <= b.Length; n--, e += 12)
                if (U16(e) == 0x0112)
                    return (ExifOrientation)U16(e + 8);
            return ExifOrientation.Undefined;
        }
    }
}
