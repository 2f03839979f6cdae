/*
 * Checks, with no form on screen, how a launch string is parsed into the static fields of
 * UCBCommands, that a sharing-info call to the in-process Server sets the meeting title, and how
 * UCBUpdater weighs the server's version against the assembly's. The fields are static and shared
 * between tests, so each test sets them itself before it asserts. Tests in this assembly don't run
 * in parallel, which keeps one test's launch string from landing in another's asserts.
 */
using CalleLioPresenter.UCB;
using NetworkInterface;
using ScreenshotCaptureWithMouse.UCB;
using Xunit;

namespace Presenter.Tests
{
    public class StartTests
    {
        [Fact]
        public void LaunchLinkGivesServerUserConferenceAndSharingType()
        {
            UCBCommands.HandleLaunchString(" presenter://server=http%3A%2F%2F127.0.0.1%3A8400&userid=ann%20lee&conferenceid=42&sharingtype=window/");
            Assert.Equal("http://127.0.0.1:8400", UCBCommands.serverURL);
            Assert.Equal("ann lee", UCBCommands.userID);
            Assert.Equal("42", UCBCommands.conferenceID);
            Assert.Equal(UCBCommands.SharingType.window, UCBCommands.sharingType);
            Assert.False(UCBCommands.IsEndo);

            // A "--client=endo" prefix takes the place of the scheme and sets IsEndo. The extra
            // lang pair must not stop the other pairs from being read.
            UCBCommands.HandleLaunchString(" --client=endo&server=http%3A%2F%2Fhost%3A1&userid=bo&conferenceid=7&sharingtype=rect&lang=fr/");
            Assert.True(UCBCommands.IsEndo);
            Assert.Equal(UCBCommands.SharingType.rect, UCBCommands.sharingType);
            Assert.Equal("http://host:1", UCBCommands.serverURL);
        }

        [Fact]
        public void SharingInfoBringsTheMeetingTitle()
        {
            using (Server server = new Server())
            {
                server.Join("title");
                // The call must use the server and conference that Join stored, so Join comes
                // first.
                new HTTPRequestManager().GetSharingInfo();
                Assert.Equal("Weekly sync", UCBCommands.meetingTitle);
            }
        }

        [Theory]
        [InlineData("1.0.0.10", "1.0.0.0", "1.0.0.9", true, false, true)]
        [InlineData("1.2.0.0", "1.2.0.0", "1.10.0.0", false, false, false)]
        [InlineData("2.0.0.0", "2.0.0.0", "1.0.0.0", true, true, true)]
        [InlineData("2.0", "2.0", "1.0.0.0", false, false, false)]
        [InlineData(null, "2.0.0.0", "1.0.0.0", false, false, false)]
        [InlineData("x.0.0.0", "1.0.0.0", "1.0.0.0", false, false, false)]
        public void UpdaterComparesVersionsNumerically(string version, string minVersion, string assembly, bool result, bool required, bool optional)
        {
            UCBUpdater updater = new UCBUpdater();
            Assert.Equal(result, updater.CheckVersion(version, minVersion, assembly));
            Assert.Equal(required, updater.UpdateRequired);
            Assert.Equal(optional, updater.UpdateOptional);
        }
    }
}
