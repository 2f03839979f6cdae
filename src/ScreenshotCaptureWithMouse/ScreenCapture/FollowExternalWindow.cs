/*
 * Tracks the show state and screen rectangle of one external window across two snapshots.
 * takeSnapShot reads the current values, saveSnapShot copies them into the previous ones, and the
 * two Is...Changed checks compare the pairs. Callers therefore take a snapshot, check, then save.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Drawing;
using ST.PInvoke;

namespace ScreenshotCaptureWithMouse.ScreenCapture
{
	public static class FollowExternalWindow
	{
		static Rectangle currentRect = new Rectangle();
		static Rectangle previousRect = new Rectangle();
		static USER32.ShowWindowCommands currentStatus = USER32.ShowWindowCommands.Normal;
		static USER32.ShowWindowCommands previousStatus = USER32.ShowWindowCommands.Normal;
		static IntPtr _hWnd;
		public static void Init(IntPtr HWnd)
		{
			_hWnd = HWnd;
			CalleLioPresenter.Snap.EnumMainWindows.WindowShow(HWnd);
			takeSnapShot();
			saveSnapShot();
		}

		/// <summary>
		/// Returns false and keeps the old snapshot when the placement cannot be read.
		/// </summary>
		public static Boolean takeSnapShot()
		{
			USER32.WINDOWPLACEMENT w;
			if (!USER32.GetWindowPlacementCS(_hWnd, out w))
				return false;
			currentStatus = w.showCmd;
			currentRect = USER32.GetWindowRectangle(_hWnd);
			return true;
		}

		public static void saveSnapShot()
		{
			previousStatus = currentStatus;
			previousRect = currentRect;
		}

		public enum FollowResult: int
		{
			None = 0,
			InvalidateWindow = 1,
			Minimized = 2,
			Closed = 3,
		}

		static Boolean isStatusHidden(USER32.ShowWindowCommands status)
		{
			if (status == USER32.ShowWindowCommands.Hide)
				return true;
			else if (status == USER32.ShowWindowCommands.Minimized)
				return true;
			return false;
		}

		/// <summary>
		/// Counts only moves across the hidden/visible line: Minimized to Hide is no change, while
		/// Minimized to Normal is.
		/// </summary>
		public static Boolean IsWindowStateChanged()
		{
			if (currentStatus != previousStatus)
			{
				if (isStatusHidden(currentStatus) != isStatusHidden(previousStatus))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// A rectangle change counts only while the window is neither hidden nor minimized.
		/// </summary>
		public static Boolean IsWindowSizeChanged()
		{
			if (!isStatusHidden(currentStatus))
				if (currentRect != previousRect)
					return true;
			return false;
		}
	}
}
