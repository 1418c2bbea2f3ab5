/*
 * GZip-compresses text or bytes and returns Base64, and reverses it for text. Both string methods
 * use Encoding.Default, so a string decompresses to the same text only where that encoding matches
 * the one used to compress.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;

namespace Common
{
    public static class ZipHelper
    {
        public static string Compress(string str)
        {
            // The Base64 round trip returns the same bytes it was given, so Compress receives just
            // the encoded string.
            var bytes = Convert.FromBase64String(System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(str)));
            bytes = Compress(bytes);
            return System.Convert.ToBase64String(bytes);
        }

        public static string CompressBinary(byte[] str)
        {
            var bytes = Convert.FromBase64String(System.Convert.ToBase64String(str));
            bytes = Compress(bytes);
            return System.Convert.ToBase64String(bytes);
        }

        public static string Decompress(string str)
        {
            // Input that is not Base64 throws FormatException; non-GZip data throws
            // InvalidDataException while reading.
            byte[] bytes = Decompress(Convert.FromBase64String(str));
            return System.Text.Encoding.Default.GetString(bytes);
        }

        public static byte[] Compress(byte[] bytes)
        {
            using (var msi = new MemoryStream())
            {
                using (GZipStream gs = new GZipStream(msi, CompressionMode.Compress))
                {
                    gs.Write(bytes, 0, bytes.Length);

                    // Closing the GZip stream flushes its final block and footer; ToArray before
                    // that would return incomplete data. MemoryStream.ToArray still works after
                    // the stream is closed.
                    gs.Close();

                    return msi.ToArray();
                }
            }
        }

        public static byte[] Decompress(byte[] bytes)
        {
            using (var msi = new MemoryStream())
            using (var mso = new MemoryStream(bytes))
            using (GZipStream gs = new GZipStream(mso, CompressionMode.Decompress))
            {
                gs.CopyTo(msi);
                gs.Close();

                return msi.ToArray();
            }
        }
    }
}
