/*
 * Passes a string to another window through the WM_COPYDATA message, and reads such a string back
 * in the receiving window's message handler. The sender copies the text into unmanaged UTF-16
 * memory and puts its pointer and byte count in a COPYDATASTRUCT, which goes in a second unmanaged
 * block. It sends the message and frees both blocks only after the send call returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ST.PInvoke;

namespace ScreenshotCaptureWithMouse.ScreenCapture
{
	class COPYDATA
	{
		public const int WM_COPYDATA = 0x004A;

		/// <summary>
		/// The caller owns the returned block and releases it with IntPtrFree.
		/// </summary>
		public static IntPtr IntPtrAlloc<T>(T param)
		{
			IntPtr retval = Marshal.AllocHGlobal(Marshal.SizeOf(param));
			Marshal.StructureToPtr(param, retval, false);
			return retval;
		}

		/// <summary>
		/// Throws on a zero pointer and zeroes the reference after freeing, so a second free of the
		/// same variable throws.
		/// </summary>
		public static void IntPtrFree(ref IntPtr preAllocated)
		{
			if (IntPtr.Zero == preAllocated) throw new NullReferenceException("Go Home");

			Marshal.FreeHGlobal(preAllocated);
			preAllocated = IntPtr.Zero;
		}

		public static void SendMessage(IntPtr hWnd, string str)
		{

			IntPtr lptr = Marshal.StringToHGlobalUni(str);

			// The byte count includes the terminating null: "abc" gives (3 + 1) * 2 = 8 bytes.
			COPYDATASTRUCT data = new COPYDATASTRUCT
			{
				dwData = IntPtr.Zero,
				lpData = lptr,
				cbData = (str.Length + 1) * 2
			};

			IntPtr wptr = IntPtrAlloc(data);  // Alloc a struct

			USER32.SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, wptr);
			IntPtrFree(ref wptr);    // should cleanup the struct
			IntPtrFree(ref lptr);    // should cleanup the data

		}

		public static void SendStringMessage(IntPtr hWnd, string str)
		{

			IntPtr lptr = Marshal.StringToHGlobalUni(str);

			int size =  (str.Length + 1) * 2;

			COPYDATASTRUCT data = new COPYDATASTRUCT
			{
				dwData = IntPtr.Zero,
				lpData = lptr,
				cbData = size
			};

			IntPtr wptr = IntPtrAlloc(data);  // Alloc a struct

			USER32.SendMessage(hWnd, WM_COPYDATA, IntPtr.Zero, wptr);
			IntPtrFree(ref wptr);    // should cleanup the struct
			IntPtrFree(ref lptr);    // should cleanup the data

		}

		/// <summary>
		/// Reads the text up to the first null character, so cbData is not consulted.
		/// </summary>
		public static string HandleStringMessage(ref System.Windows.Forms.Message m)
		{
			COPYDATASTRUCT copyData = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));

			return Marshal.PtrToStringUni(copyData.lpData);

		}
	}
}
