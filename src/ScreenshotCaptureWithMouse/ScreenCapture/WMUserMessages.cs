/*
 * Declares an empty class with no members.
 */
namespace ScreenshotCaptureWithMouse.ScreenCapture
{
    class WMUserMessages
    {
    }
}
