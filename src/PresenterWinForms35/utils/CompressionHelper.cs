/*
 * Compresses a byte array with raw Deflate into a new array.
 */
using System.IO;
using System.IO.Compression;

namespace PresenterWinForms35.utils
{
    public static class CompressionHelper
    {
        /// <summary>
        /// Deflates data into compressedData.
        /// </summary>
        public static void CompressData(byte[] data, out byte[] compressedData)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(stream, CompressionMode.Compress))
                    deflate.Write(data, 0, data.Length);
                // The array is read only after the DeflateStream is disposed, because disposing
                // writes its final block; reading earlier would give truncated output.
                compressedData = stream.ToArray();
            }
        }
    }
}
