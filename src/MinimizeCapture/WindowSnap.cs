using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using CalleLioPresenter.Snap;
using ST.PInvoke;

namespace MinimizeCapture
{
	/// <summary>
	/// A visible top-level window with a title: its handle, title, place and picture.
	/// </summary>
	public class WindowSnap
	{
		public IntPtr hWnd;
		public string Text;
		public Rectangle imageRect;
		public Bitmap image;

		public IntPtr Handle { get { return hWnd; } }
		public Point Location { get { return imageRect.Location; } }

		/// <summary>
		/// The visible top-level windows that have a title, other than the presenter's own, top
		/// first. With minimized false a minimised window gets no picture; with specialCapturing
		/// false no window does.
		/// </summary>
		public static List<WindowSnap> GetAllWindows(bool minimized, bool specialCapturing)
		{
			List<WindowSnap> windows = new List<WindowSnap>();
			USER32.EnumWindows(delegate (IntPtr hWnd, IntPtr lParam)
			{
				StringBuilder title = new StringBuilder(256);
				USER32.GetWindowText(hWnd, title, title.Capacity);
				USER32.WINDOWPLACEMENT placement;
				if (title.Length == 0 || EnumMainWindows.IsOwnWindow(hWnd) || !USER32.GetWindowPlacementCS(hWnd, out placement))
					return true;
				bool isMinimized = placement.showCmd == USER32.ShowWindowCommands.Minimized;
				if (!isMinimized && !USER32.IsWindowVisible(hWnd))
					return true;
				WindowSnap snap = new WindowSnap { hWnd = hWnd, Text = title.ToString() };
				try
				{
					snap.imageRect = USER32.GetWindowRectangle(hWnd);
				}
				catch (System.ComponentModel.Win32Exception)
				{
					return true;
				}
				if (specialCapturing && (minimized || !isMinimized))
					snap.image = GetWindowImage(hWnd, snap.imageRect.Size);
				windows.Add(snap);
				return true;
			}, IntPtr.Zero);
			return windows;
		}

		/// <summary>
		/// The window's picture through PrintWindow, or null.
		/// </summary>
		static Bitmap GetWindowImage(IntPtr hWnd, Size size)
		{
			if (size.Width <= 0 || size.Height <= 0)
				return null;
			Bitmap image = null;
			IntPtr hDesk = USER32.GetDesktopWindow();
			IntPtr hScreen = USER32.GetDC(hDesk);
			IntPtr hdc = GDI32.CreateCompatibleDC(hScreen);
			IntPtr hBitmap = GDI32.CreateCompatibleBitmap(hScreen, size.Width, size.Height);
			IntPtr hOld = GDI32.SelectObject(hdc, hBitmap);
			if (USER32.PrintWindow(hWnd, hdc, 0))
				image = Image.FromHbitmap(hBitmap);
			GDI32.SelectObject(hdc, hOld);
			GDI32.DeleteObject(hBitmap);
			GDI32.DeleteDC(hdc);
			USER32.ReleaseDC(hDesk, hScreen);
			return image;
		}
	}
}
