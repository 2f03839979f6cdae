/*
 * Sends screen captures to a UCB endpoint over HTTP, either as a whole PNG key frame or as a delta
 * against the last key frame. SendToUCB picks the path: UploadRawData encodes the key frame and
 * stores it in keyDesktop, while the delta path diffs a new BitMapRaw against it through imgPro
 * and may compress the result. Both paths end in UploadScreen, which wraps the payload in a header
 * and posts it. keyDesktop changes only on key frames, so each delta is relative to the latest key
 * frame, not to the previous delta.
 */
using System;
using System.Threading;
using System.Windows;
using NetworkInterface;
using System.Net.Sockets;
using System.Windows.Media;

using ScreenshotCaptureWithMouse;
using CalleLioPresenter.UCB;
using PresenterWinForms35.utils;
using System.Drawing;
using ST.UCB;

namespace PresenterWinForms35.Networking
{
    public class UCBDisplay
    {
        public HTTPRequestManager _httpReqManager;
        private ImageProcessingSafe imgPro = new ImageProcessingSafe();
        BitMapRaw keyDesktop;
        int keyFrameCount = 0; 
        bool memtest = false;

        public UCBDisplay(HTTPRequestManager httpReqManager)
        {
            _httpReqManager = httpReqManager;
        }

        /// <summary>
        /// Returns an empty string without posting when SetUpHeader yields null or memtest is set;
        /// otherwise returns the POST response.
        /// </summary>
        string UploadScreen(byte[] data, bool isKeyFrame, UInt32 unCompressedSize)
        {
            string url = UCBCommands.GetUploadScreenUrl(isKeyFrame);
            byte[] header = UCBPacketHeader.SetUpHeader(data, isKeyFrame, unCompressedSize);
            if (header == null)
            {
                return "";
            }

            if (memtest) return "";
            return HTTPRequestManager.HttpPOSTRawBytes(url, header);
        }

        string UploadRawData(Bitmap desktop)
        {
            if (desktop == null)
            {
                Log.WriteLine("UploadRawData desktop == null");
                return "";
            }
            Log.WriteLine("UploadRawData");
            byte[] byteArrayDesktop = ImageUtils.BmpToPNGByteArray(desktop);
            if (byteArrayDesktop == null) 
            {
                Log.WriteLine("UploadRawData byteArrayDesktop == null");
                return "";
            }
            // Replaced only once the PNG is ready to send, so later deltas are diffed against a
            // frame that was sent.
            keyDesktop = new BitMapRaw(desktop);

            // A key frame declares the PNG length as its uncompressed size, since the PNG bytes
            // are sent as they are.
            return UploadScreen(byteArrayDesktop, true, (UInt32)(byteArrayDesktop.Length));
        }

        public string SendToUCB(Bitmap desktop, bool bForceKeyFrame)
        {
            if (desktop == null) return "";
            Log.WriteLine(string.Format("Bmp: w:{0} h:{1} bpp:{2}", 
                desktop.Width, desktop.Height, desktop.PixelFormat.ToString()));

            //upload the whole screen every 50th frame OR if we forced a keyframe OR the last upload by UCB failed

            if ((keyFrameCount++ % 50 == 0) || bForceKeyFrame || UCBPacketHeader.lastPacketFailed || keyDesktop == null
                || (desktop.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppRgb && 
                    desktop.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppArgb &&
                    desktop.PixelFormat != System.Drawing.Imaging.PixelFormat.Format32bppPArgb))
            {
                // Because the counter starts at 0, the first call always takes this branch; a
                // frame comes here until a key frame has been encoded, so a diff always has one.
                return UploadRawData(desktop);
            }

            // Reaching here means the frame is 32 bpp and the counter was not 0, 50, 100 and so
            // on, because the counter is post-incremented; so the 1st, 51st and 101st calls are
            // always key frames.
            BitMapRaw newRawFrame = new BitMapRaw(desktop);
            // The checks below read imgPro fields after this call, so they describe this diff.
            byte[] xoredRLE = imgPro.GetImages(keyDesktop, newRawFrame);
                
            //no change
            if (imgPro.pixelsChanged == 0 && imgPro.rectangleNotSameSize == false)
            {
                return "";
            }

            // Falls back to a key frame on a null or empty RLE, a size change, or more than a
            // quarter of xored.Length changed; for example, with xored.Length 4000, 1001 changed
            // pixels sends the whole PNG.
            if (xoredRLE == null || xoredRLE.Length == 0 || imgPro.rectangleNotSameSize == true ||
                imgPro.pixelsChanged > imgPro.xored.Length / 4)
            {
                return UploadRawData(desktop);
            }

            byte[] payload;

            //compress the RLE pixels
            if (imgPro._imageTransferType == ImageProcessingSafe.ImageTransferType.XoredRLE)
            {
                byte[] compressedData;
                CompressionHelper.CompressData(xoredRLE, out compressedData);
                payload = compressedData;
            }
            else
            {
                payload = xoredRLE;
            }

            // Deltas report imgPro.unCompressedSize rather than the payload length, because the
            // payload may have been compressed.
            String responseString = UploadScreen(payload, false, imgPro.unCompressedSize);
            // Only delta uploads pause 150 ms before returning; key frame uploads return at once.
            System.Threading.Thread.Sleep(150);
            
            return responseString;
        }
    }
}
