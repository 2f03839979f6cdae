/*
 * Encodes a bitmap as PNG in an in-memory stream and returns the bytes, logging any exception and
 * answering null instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using ScreenshotCaptureWithMouse;

namespace PresenterWinForms35.utils
{
    public static class ImageUtils
    {
        /// <summary>
        /// The frame as PNG bytes, or null when it can't be encoded.
        /// </summary>
        public static byte[] BmpToPNGByteArray(Bitmap bitmap)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Every exception lands here, including the one a null bitmap raises, so callers
                // must check the result for null.
                Log.WriteLine(ex.ToString());
                return null;
            }
        }
    }
}
