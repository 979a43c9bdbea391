using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
    internal static class Host
    {
        /// <summary>
        ///     Runs the host (example/, built beside the tests) in its own process, as README runs it: the game's services
        ///     are process-wide, so a boot here would be shared with the other tests. Its data folder is a fresh one
        ///     (deleted after) unless one is given; it runs where the game's Assets are: the repository root, or the folder given.
        ///     The run fails when the game's log (its standard error) shows an exception.
        /// </summary>
        internal static string run(string input, string dataHome = null, string folder = null)
        {
            // The path is quoted because the build folder may contain spaces.
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "RescueTeam.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = folder ?? Directory.GetCurrentDirectory()
            };
            string data = dataHome ?? Path.Combine(Path.GetTempPath(), "rescueteam-" + Path.GetRandomFileName());
            // The host keeps its data under this folder.
            start.Environment["XDG_DATA_HOME"] = data;
            using (Process host = Process.Start(start))
            {
                var log = new StringBuilder();
                // Standard error is read asynchronously while standard output is read to the end.
                // Otherwise either pipe could fill and block the host.
                host.ErrorDataReceived += (sender, e) => log.AppendLine(e.Data);
                host.BeginErrorReadLine();
                host.StandardInput.Write(input);
                // Closing input gives the host end-of-input once it has read everything.
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                Assert.True(host.WaitForExit(60000));
                // This second wait, without a timeout, also waits for the asynchronous error
                // reading to finish, so the log is complete.
                host.WaitForExit();
                // Only a folder made here is deleted. A given one is left for the caller.
                if (dataHome == null && Directory.Exists(data))
                    Directory.Delete(data, true);
                // Stack-trace lines start with whitespace and "at ", so they are skipped. Any
                // other line with a word ending in Exception fails the run.
                Assert.DoesNotMatch(new Regex(@"^(?!\s+at ).*\w+Exception\b", RegexOptions.Multiline), log.ToString());
                return output.Replace("\r\n", "\n");
            }
        }
    }
}
