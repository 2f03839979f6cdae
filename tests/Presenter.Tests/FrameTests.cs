using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NetworkInterface;
using PresenterWinForms35.Networking;
using Xunit;

namespace Presenter.Tests
{
    public class FrameTests
    {
        static Bitmap Frame(int width, int height, int changed, PixelFormat format = PixelFormat.Format32bppArgb)
        {
            Bitmap bitmap = new Bitmap(width, height, format);
            // For example, Frame(40, 30, 100) recolours rows 0 and 1 and the first 20 pixels of
            // row 2, because 100 = 2 × 40 + 20.
            for (int i = 0; i < width * height; i++)
                bitmap.SetPixel(i % width, i / width, i < changed ? Color.FromArgb(255, 200, i % 256, 9) : Color.FromArgb(255, 10, 20, (i / width) % 256));
            return bitmap;
        }

        static void AssertRebuilt(Server server, int number, Bitmap expected, string kind)
        {
            string file = Path.Combine(server.Frames, string.Format("frames-{0:D5}.png", number));
            Assert.Contains(kind + " " + expected.Width + "x" + expected.Height + " -> " + file, Server.Printed("frames"));
            using (Bitmap rebuilt = new Bitmap(file))
                for (int y = 0; y < expected.Height; y++)
                    for (int x = 0; x < expected.Width; x++)
                        Assert.Equal(expected.GetPixel(x, y).ToArgb(), rebuilt.GetPixel(x, y).ToArgb());
        }

        [Fact]
        public void FramesComeOutOnTheServerAsKeyFramesAndDeltas()
        {
            using (Server server = new Server())
            {
                server.Join("frames");
                HTTPRequestManager manager = new HTTPRequestManager();
                manager.StartScreenSharing();
                UCBDisplay display = new UCBDisplay(manager);

                Assert.Equal("OK", display.SendToUCB(Frame(40, 30, 0), false));
                AssertRebuilt(server, 1, Frame(40, 30, 0), "key frame");
                Assert.Equal("OK", display.SendToUCB(Frame(40, 30, 100), false));
                AssertRebuilt(server, 2, Frame(40, 30, 100), "delta");
                // The empty answer and the missing third file show that this send rebuilt no
                // frame, so number 3 goes to the next frame.
                Assert.Equal("", display.SendToUCB(Frame(40, 30, 0), false));
                Assert.False(File.Exists(Path.Combine(server.Frames, "frames-00003.png")));
                // With 301 of 1200 pixels changed the display sends a key frame, where 100 changed
                // pixels went as a delta.
                Assert.Equal("OK", display.SendToUCB(Frame(40, 30, 301), false));
                AssertRebuilt(server, 3, Frame(40, 30, 301), "key frame");
                Assert.Equal("OK", display.SendToUCB(Frame(40, 30, 5), true));
                AssertRebuilt(server, 4, Frame(40, 30, 5), "key frame");
                Assert.Equal("OK", display.SendToUCB(Frame(30, 30, 5), false));
                AssertRebuilt(server, 5, Frame(30, 30, 5), "key frame");
                // The 24 bpp source still rebuilds as the 32 bpp expected bitmap, because every
                // colour Frame draws has alpha 255.
                Assert.Equal("OK", display.SendToUCB(Frame(30, 30, 0, PixelFormat.Format24bppRgb), false));
                AssertRebuilt(server, 6, Frame(30, 30, 0), "key frame");
                Assert.Equal("OK", display.SendToUCB(Frame(30, 30, 7), false));
                AssertRebuilt(server, 7, Frame(30, 30, 7), "delta");
            }
        }
    }
}
