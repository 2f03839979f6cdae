/*
 * Grabs screen pixels into GDI+ bitmaps and draws the current mouse cursor on top of them.
 * Rectangle capture copies the desktop through a memory device context. Application capture copies
 * a window's screen area, trimmed by 5 pixels on each side, and paints dark gray over the
 * rectangles from EnumMainWindows.GetZOrderRects. Those rectangles are fetched before and after
 * the copy, and the frame is kept only when both lists match. Callers own every returned bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using ST.PInvoke;
using CalleLioPresenter.Snap;

namespace ScreenshotCaptureWithMouse.ScreenCapture
{
	class CaptureScreen
	{
		public static int DPIX;  //global dpi to be used later in capturing
		public static int DPIY;  //global dpi to be used later in capturing

		/// <summary>
		/// Returns null when the compatible bitmap cannot be created. The old object is selected
		/// back before the memory context is deleted. The GDI bitmap can then be deleted, because
		/// Bitmap.FromHbitmap makes its own copy.
		/// </summary>
		static Bitmap CaptureRect(int x, int y, int width, int height)
		{
			IntPtr hDesk = USER32.GetDesktopWindow();
			IntPtr hdcSrc = USER32.GetDC(hDesk);
			IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hdcSrc, width, height);
			Bitmap bmpScreenshot = null;

			if (hBitmap != IntPtr.Zero)
			{
				IntPtr hdcDest = GDI32.CreateCompatibleDC(hdcSrc);
				IntPtr hOld = GDI32.SelectObject(hdcDest, hBitmap);

				GDI32.BitBlt(hdcDest, 0, 0, width, height, hdcSrc, x, y, 0x00CC0020);  // SRCCOPY

				bmpScreenshot = Bitmap.FromHbitmap(hBitmap);

				GDI32.SelectObject(hdcDest, hOld);
				GDI32.DeleteDC(hdcDest);
				GDI32.DeleteObject(hBitmap);
			}

			USER32.ReleaseDC(hDesk, hdcSrc);
			GC.Collect();
			return bmpScreenshot;
		}

		/// <summary>
		/// Redraws the image onto a new 32-bit ARGB bitmap of the same size; the source stays with
		/// the caller.
		/// </summary>
		public static Bitmap ConvertTo32bpp(System.Drawing.Image img)
		{
			var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb);
			using (var gr = Graphics.FromImage(bmp))
				gr.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height));
			return bmp;
		}

		/// <summary>
		/// Returns null if the cursor is hidden or its info cannot be read. x and y receive the
		/// image's top-left corner, which is the pointer position minus the hotspot: a pointer at
		/// (100, 200) with hotspot (3, 5) gives (97, 195).
		/// </summary>
		static Bitmap CaptureCursor(ref int x, ref int y)
		{
			Bitmap bmp = null;
			USER32.CURSORINFO cursorInfo = new USER32.CURSORINFO();
			cursorInfo.cbSize = Marshal.SizeOf(cursorInfo);
			if (USER32.GetCursorInfo(out cursorInfo))
			{
				if (cursorInfo.flags == 1) // cursor is showing
				{
					USER32.ICONINFO iconInfo;
					if (USER32.GetIconInfo(cursorInfo.hCursor, out iconInfo))
					{
						x = cursorInfo.ptScreenPos.x - iconInfo.xHotspot;
						y = cursorInfo.ptScreenPos.y - iconInfo.yHotspot;
						using (var ico = System.Drawing.Icon.FromHandle(cursorInfo.hCursor))
						{
							bmp = ico.ToBitmap();
							ico.Dispose();
						}
						// GetIconInfo creates mask and color bitmaps that the caller has to
						// delete.
						GDI32.DeleteObject(iconInfo.hbmMask);
						GDI32.DeleteObject(iconInfo.hbmColor);
						GC.Collect();
					}
				}
			}
			return bmp;
		}

		public static Bitmap CaptureRectWithCursor(int x, int y, int width, int height)
		{
			int cursorX = 0, cursorY = 0;
			Bitmap bmp = CaptureRect(x, y, width, height);
			if (bmp == null)
				return null;
			Bitmap bmpcursor = CaptureCursor(ref cursorX, ref cursorY);
			using (Graphics gScreen = Graphics.FromImage(bmp))
			{
				// The cursor is drawn only when its top-left corner lies inside the rectangle,
				// edges included. With x = 50 and cursorX = 60 it lands at column 10 of the
				// bitmap.
				if ((cursorX >= x && cursorY >= y) && (cursorX <= x + width && cursorY <= y + height))
				{
					if (null != bmpcursor)
					{
						Rectangle cursorDestRect = new Rectangle(cursorX - x, cursorY - y, bmpcursor.Width, bmpcursor.Height);
						gScreen.DrawImage(bmpcursor, cursorDestRect);
						gScreen.Flush();
						bmpcursor.Dispose();
					}
				}
				gScreen.Flush();
			}
			if (null != bmpcursor)
				bmpcursor.Dispose();
			return bmp;
		}

		public static Bitmap CaptureAppRectWithCursor(IntPtr hWnd, Rectangle bounds, ref Boolean startPause)
		{
			// A size of 10 or less would leave no pixels after the 5-pixel frame is cut from both
			// sides.
			if (bounds.Width <= 10 || bounds.Height <= 10)
				return null;
			Bitmap bmp = new Bitmap(bounds.Width - 10, bounds.Height - 10, PixelFormat.Format32bppRgb);
			using (Graphics gScreen = Graphics.FromImage(bmp))
			{
				Boolean sameZOrder = true; //ZOrder is same as previous time.
				// These rectangles are relative to bounds; IsAppNotDisplayedOnScreen shifts them
				// by bounds.X and bounds.Y.
				List<Rectangle> rectListPrev = EnumMainWindows.GetZOrderRects(hWnd, bounds);
				for (int index = 0; index < rectListPrev.Count; index++)
				{
					gScreen.FillRectangle(System.Drawing.Brushes.DarkGray, rectListPrev[index]);
				}
				gScreen.CopyFromScreen(bounds.Left + 5, bounds.Top + 5, 0, 0, bounds.Size); //assuming 5 pixels are in frame
				// find the locations that you can see the application on the screen... 
				if (rectListPrev.Count > 0)
				{
					List<Rectangle> rectList = EnumMainWindows.GetZOrderRects(hWnd, bounds);
					// The lists match only with an equal count and equal geometry at each
					// position.
					if (rectList.Count == rectListPrev.Count)
					{
						for (int index = 0; index < rectList.Count; index++)
						{
							if (rectList[index].X == rectListPrev[index].X &&
								rectList[index].Y == rectListPrev[index].Y &&
								rectList[index].Width == rectListPrev[index].Width &&
								rectList[index].Height == rectListPrev[index].Height)
							{

							}
							else
							{
								sameZOrder = false;
								break;
							}
						}
					}
					else
						sameZOrder = false;

					if (sameZOrder)
					{
						for (int index = 0; index < rectList.Count; index++)
						{
							// We can safely paint it black because it doesn't show in WindowFromPoint hittest!
							gScreen.FillRectangle(System.Drawing.Brushes.DarkGray, rectList[index]);
						}
						startPause = IsAppNotDisplayedOnScreen(bounds, rectList, gScreen);
					}
					else
					{
						// When the rectangles changed, the frame is dropped with null, but
						// startPause still reports whether the app is fully covered.
						startPause = IsAppNotDisplayedOnScreen(bounds, rectList, gScreen);
						gScreen.Dispose();
						bmp.Dispose();
						return null;
					}
				}
			}
			int cursorX = 0, cursorY = 0;
			Bitmap bmpcursor = CaptureCursor(ref cursorX, ref cursorY);
			if (null != bmpcursor && cursorX >= bounds.X && cursorY >= bounds.Y && cursorX <= bounds.Right && cursorY <= bounds.Bottom)
			{
				if (bmp != null)
				{
					// Subtracting 5 matches the frame trimmed off by CopyFromScreen.
					Rectangle cursorDestRect = new Rectangle(cursorX - bounds.X - 5, cursorY - bounds.Y - 5, bmpcursor.Width, bmpcursor.Height);
					using (Graphics gScreen = Graphics.FromImage(bmp))
					{
						gScreen.DrawImage(bmpcursor, cursorDestRect);
						gScreen.Flush();
						bmpcursor.Dispose();
					}
					return bmp;
				}
				else
				{
					bmp.SetResolution(70, 70);
					return bmp;
				}
			}
			if (null != bmpcursor)
				bmpcursor.Dispose();
			return bmp;
		}

		/// <summary>
		/// Starts from the region of bounds and cuts out each rectangle after moving it into screen
		/// coordinates; true means nothing visible remains. Bounds (100, 100, 200, 150) with one
		/// rectangle (0, 0, 200, 150) leave an empty region, so the result is true.
		/// </summary>
		public static Boolean IsAppNotDisplayedOnScreen(Rectangle bounds, List<Rectangle> rectList, Graphics g)
		{
			if (bounds.Width == 0 || bounds.Height == 0)
				return true;

			using (Region intersectResult = new Region(bounds)) //region of window or application to capute
			{
				for (int index = 0; index < rectList.Count; index++)
				{
					intersectResult.Exclude(new Rectangle(rectList[index].X + bounds.X,
						rectList[index].Y + bounds.Y, rectList[index].Width, rectList[index].Height));
				}
				return intersectResult.IsEmpty(g);
			}
		}
	}
}
