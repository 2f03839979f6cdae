/*
 * Sequential layout matches the Win32 COPYDATASTRUCT sent with WM_COPYDATA.
 */
namespace ST.PInvoke
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
