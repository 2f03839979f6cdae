/*
 * Win32 ANIMATIONINFO layout; the constructor sets cbSize to the struct's marshalled size, as
 * native calls expect.
 */
namespace ST.PInvoke
{
    using System.Runtime.InteropServices;

    public struct ANIMATIONINFO
    {
        public uint cbSize;
        public int iMinAnimate;
        public ANIMATIONINFO(int iMinAnimate)
        {
            this.cbSize = (uint) Marshal.SizeOf(typeof(ANIMATIONINFO));
            this.iMinAnimate = iMinAnimate;
        }
    }
}
