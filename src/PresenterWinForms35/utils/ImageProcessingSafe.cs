/*
 * Produces delta frames: GetImages compares a frame with the key frame and returns the run-length
 * encoded XOR, or null when the sizes differ. It leaves its counts in fields for the caller to
 * read.
 */
using System;
using System.IO;

namespace PresenterWinForms35.utils
{
    /// <summary>
    /// Builds a delta frame: the XOR of a frame with the key frame, run-length encoded as runs of
    /// (count, value), each a little-endian UInt32.
    /// </summary>
    public class ImageProcessingSafe
    {
        public enum ImageTransferType { XoredRLE };

        public ImageTransferType _imageTransferType = ImageTransferType.XoredRLE;
        /// <summary>
        /// Reused across calls and reallocated only when the pixel count changes.
        /// </summary>
        public UInt32[] xored = new UInt32[0];
        public int pixelsChanged;
        public bool rectangleNotSameSize;
        public UInt32 unCompressedSize;

        public byte[] GetImages(BitMapRaw key, BitMapRaw next)
        {
            pixelsChanged = 0;
            unCompressedSize = 0;
            // Frames of different sizes can't be XORed pixel by pixel, so the call returns null
            // with both counts left at 0.
            rectangleNotSameSize = key.Width != next.Width || key.Height != next.Height;
            if (rectangleNotSameSize)
                return null;

            if (xored.Length != next.Pixels.Length)
                xored = new UInt32[next.Pixels.Length];
            for (int i = 0; i < xored.Length; i++)
            {
                xored[i] = key.Pixels[i] ^ next.Pixels[i];
                if (xored[i] != 0)
                    pixelsChanged++;
            }

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Example: xored 0,0,0,5,5 gives runs (3,0) and (2,5), 16 bytes. An unchanged
                // frame becomes a single run of zeros.
                for (int start = 0; start < xored.Length; )
                {
                    int end = start + 1;
                    while (end < xored.Length && xored[end] == xored[start])
                        end++;
                    writer.Write((UInt32)(end - start));
                    writer.Write(xored[start]);
                    start = end;
                }
                writer.Flush();
                // This is the encoded length, 8 bytes a run, before any later compression.
                unCompressedSize = (UInt32)stream.Length;
                return stream.ToArray();
            }
        }
    }
}
