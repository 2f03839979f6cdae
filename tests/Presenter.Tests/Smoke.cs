using Xunit;
using ScreenshotCaptureWithMouse.Properties;

namespace Presenter.Tests
{
    public class Smoke
    {
        [Fact]
        public void Resources()
        {
            Assert.Equal(48, ScreenshotCaptureWithMouse.Properties.Resources.pause.Width);
            Assert.NotNull(ScreenshotCaptureWithMouse.Properties.Resources.presenterIcon);
            Assert.Equal("Skip", LocalizableStrings.ButtonSkip);
        }
    }
}
