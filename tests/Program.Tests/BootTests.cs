using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests
{
    public class BootTests
    {
        /// <summary>
        ///     Runs the host (example/, built beside the tests) in its own process, as README runs it: the game's services
        ///     are process-wide, so a boot here would be shared with the other tests. Its data folder is a fresh one.
        /// </summary>
        private static string runHost(string input)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "RescueTeam.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = Directory.GetCurrentDirectory()
            };
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            using (Process host = Process.Start(start))
            {
                host.ErrorDataReceived += (sender, e) => { };
                host.BeginErrorReadLine();
                host.StandardInput.Write(input);
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000));
                return output.Replace("\r\n", "\n");
            }
        }

        [Fact]
        public void BootRunsToTheMainMenuWhereANewPlayerIsNamed()
        {
            string[] screens = runHost("frames 200\nscreen\nclick CreatePlayer_button\nframes 30\nscreen\n").Split("window MainMenuWindow\n");
            Assert.Equal(3, screens.Length);
            foreach (string button in new[] { "PlayButton", "NewbieModeButton", "ExpertModeButton", "RelaxModeButton", "OptionsButton", "ExitButton" })
                Assert.Contains("    " + button + "\n", screens[1]);
            // a fresh profile has no player: the game asks for a name, offering its own, which the click takes
            Assert.Contains("window CreatePlayerWindow", screens[1]);
            Assert.Contains("      Text: Player\n", screens[1]);
            Assert.Contains("    UserName: Player\n", screens[2]);
            Assert.DoesNotContain("CreatePlayerWindow", screens[2]);
        }
    }
}
