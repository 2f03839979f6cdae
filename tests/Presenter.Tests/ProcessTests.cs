using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Presenter.Tests
{
    /// <summary>
    /// Runs Presenter.exe as its users do, under Mono in the test's X display.
    /// </summary>
    public class ProcessTests
    {
        /// <summary>
        /// Presenter.exe is expected in the same folder as the test assembly.
        /// </summary>
        static readonly string Exe = Path.Combine(Path.GetDirectoryName(typeof(ProcessTests).Assembly.Location), "Presenter.exe");

        static Process Start(string arguments, StringBuilder output, string localAppData = null)
        {
            // The argument is quoted so that a link containing spaces reaches Presenter.exe as a
            // single argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Exe + "\" \"" + arguments + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // Without an explicit folder, every run shares one temp LocalAppData; the log test
            // passes a fresh one so that it starts with no logs.
            info.EnvironmentVariables["LocalAppData"] = localAppData ?? Path.Combine(Path.GetTempPath(), "presenter-process-tests");
            Process process = Process.Start(info);
            // Output lines arrive on another thread, so appends are made under a lock on the
            // builder.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        static string Xdotool(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // Standard output is read to the end before WaitForExit, so xdotool cannot block
                // on a full pipe while the test waits for it.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void DesktopShareStartsFromLinkAndStopClosesIt()
        {
            using (Server server = new Server())
            {
                StringBuilder output = new StringBuilder();
                Process presenter = Start(server.Link("desk"), output);
                try
                {
                    Wait.For(() => Server.Printed("desk").Contains("(key frame "), 60);
                    string printed = Server.Printed("desk");
                    Assert.Contains("GET /presenter/sharinginfo user=ann conf=desk -> 200 title=Weekly%20sync", printed);
                    Assert.Contains("(presenter started event)", printed);
                    Assert.Contains("(asked by version 1.0.0.0)", printed);
                    Assert.Contains("POST /screensharing/start user=ann conf=desk -> 200 OK (now sharing)", printed);

                    Process stop = Start("stop", new StringBuilder());
                    Assert.True(stop.WaitForExit(30000));
                    Assert.True(presenter.WaitForExit(90000));
                    Assert.Contains("POST /screensharing/stop user=ann conf=desk -> 200 OK (ended the share of ann)", Server.Printed("desk"));
                }
                finally
                {
                    // The process is killed when an assert has failed, so no Presenter outlives
                    // the test.
                    if (!presenter.HasExited)
                        presenter.Kill();
                }
            }
        }

        [Theory]
        [InlineData("2.0.0.0", "1.0.0.0", "Return", false, false)]
        [InlineData("2.0.0.0", "1.0.0.0", "Tab Return", true, true)]
        [InlineData("2.0.0.0", "2.0.0.0", "Return", true, false)]
        public void UpgradeDialogSkipsUpgradesOrExits(string version, string minVersion, string keys, bool ends, bool installs)
        {
            using (Server server = new Server(version, minVersion))
            {
                StringBuilder output = new StringBuilder();
                Process presenter = Start(server.Link("upgrade" + keys.Length + minVersion), output);
                try
                {
                    Wait.For(() => Server.Printed("upgrade" + keys.Length + minVersion).Contains("/presenter/version"), 60);
                    // With --sync, the search waits until a window titled exactly "Presenter
                    // update" exists; the first line of its output is that window's id.
                    string dialog = Xdotool("search --sync --name \"^Presenter update$\"").Split('\n')[0];
                    Xdotool("windowfocus --sync " + dialog);
                    Xdotool("key --delay 100 " + keys);
                    Assert.Equal(ends, presenter.WaitForExit(20000));
                    if (installs)
                        Wait.For(() => output.ToString().Contains("msiexec stand-in: install "));
                    else
                        Assert.DoesNotContain("msiexec", output.ToString());
                    // A share starts only in the rows where the process is still running.
                    Assert.Equal(!ends, Server.Printed("upgrade" + keys.Length + minVersion).Contains("/screensharing/start"));
                }
                finally
                {
                    if (!presenter.HasExited)
                        presenter.Kill();
                }
            }
        }

        [Fact]
        public void DailyLogIsWrittenAndOldLogsRemoved()
        {
            string appData = Path.Combine(Path.GetTempPath(), "presenter-log-" + Guid.NewGuid().ToString("N"));
            // The file name uses a two-digit year followed by the month and day.
            string todayName = "Presenter_" + DateTime.Now.ToString("yyMMdd") + ".log";
            Assert.True(Start("stop", new StringBuilder(), appData).WaitForExit(30000));
            // The first "stop" run creates today's log somewhere under appData; its folder is
            // found by a search rather than assumed.
            string logs = Path.GetDirectoryName(Directory.GetFiles(appData, todayName, SearchOption.AllDirectories)[0]);
            // Today's log is deleted so that what the test reads afterwards comes from the second
            // run alone.
            File.Delete(Path.Combine(logs, todayName));
            // Because the 8-day-old log is removed and the 6-day-old one is kept, the cut-off must
            // lie between those two ages.
            string old = Path.Combine(logs, "Presenter_" + DateTime.Now.AddDays(-8).ToString("yyMMdd") + ".log");
            string recent = Path.Combine(logs, "Presenter_" + DateTime.Now.AddDays(-6).ToString("yyMMdd") + ".log");
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");

            Assert.True(Start("stop", new StringBuilder(), appData).WaitForExit(30000));
            string today = File.ReadAllText(Path.Combine(logs, todayName));
            Assert.Contains("args:  stop", today);
            Assert.Contains("**************** Presenter is closed ****************", today);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
        }
    }
}
