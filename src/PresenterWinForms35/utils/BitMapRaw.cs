/*
 * Copies a bitmap's pixels into a flat array of 32-bit values, row after row with no row padding,
 * so that two frames of the same size can be compared entry by entry.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace PresenterWinForms35.utils
{
    /// <summary>
    /// A frame's 32-bit pixels, one entry a pixel, row by row.
    /// </summary>
    public class BitMapRaw
    {
        public int Width;
        public int Height;
        public UInt32[] Pixels;

        public BitMapRaw(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
            Pixels = new UInt32[Width * Height];
            // LockBits converts to 32bpp ARGB whatever the bitmap's own format is, so each pixel
            // fits one UInt32.
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                int[] row = new int[Width];
                for (int y = 0; y < Height; y++)
                {
                    // Rows are copied one at a time because Stride, the byte distance between
                    // rows, can exceed Width*4.
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), row, 0, Width);
                    // BlockCopy offsets count bytes, not elements, so row y starts at byte
                    // y*Width*4.
                    Buffer.BlockCopy(row, 0, Pixels, y * Width * 4, Width * 4);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
