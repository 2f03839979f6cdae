using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using ST.PInvoke;

namespace CalleLioPresenter.Snap
{
	public static class EnumMainWindows
	{
		/// <summary>
		/// The title of the desktop client's window.
		/// </summary>
		public const string EndoWindowTitle = "Endo";

		/// <summary>
		/// True for a window of this process, such as the frame around the shared window.
		/// </summary>
		public static bool IsOwnWindow(IntPtr hWnd)
		{
			uint processId;
			USER32.GetWindowThreadProcessId(hWnd, out processId);
			return processId == (uint)Process.GetCurrentProcess().Id;
		}

		/// <summary>
		/// The parts of bounds, relative to its top-left, that visible top-level windows above hWnd
		/// cover, other than the presenter's own.
		/// </summary>
		public static List<Rectangle> GetZOrderRects(IntPtr hWnd, Rectangle bounds)
		{
			List<Rectangle> rects = new List<Rectangle>();
			for (IntPtr above = USER32.GetWindow(hWnd, USER32.GW_HWNDPREV); above != IntPtr.Zero; above = USER32.GetWindow(above, USER32.GW_HWNDPREV))
			{
				if (!USER32.IsWindowVisible(above) || IsOwnWindow(above))
					continue;
				USER32.RECT r;
				if (!USER32.GetWindowRect(above, out r))
					continue;
				Rectangle covered = Rectangle.Intersect(bounds, new Rectangle(r.left, r.top, r.Width, r.Height));
				if (covered.Width > 0 && covered.Height > 0)
				{
					covered.Offset(-bounds.X, -bounds.Y);
					rects.Add(covered);
				}
			}
			return rects;
		}

		/// <summary>
		/// Restores a minimised window and brings it to the front.
		/// </summary>
		public static void WindowShow(IntPtr hWnd)
		{
			USER32.WINDOWPLACEMENT placement;
			if (USER32.GetWindowPlacementCS(hWnd, out placement) && placement.showCmd == USER32.ShowWindowCommands.Minimized)
				USER32.ShowWindow(hWnd, USER32.SW_RESTORE);
			USER32.SetForegroundWindow(hWnd);
		}

		/// <summary>
		/// Brings the desktop client's window to the front.
		/// </summary>
		public static void ShowEndo()
		{
			IntPtr hWnd = USER32.FindWindow(null, EndoWindowTitle);
			if (hWnd != IntPtr.Zero)
				WindowShow(hWnd);
		}
	}
}
