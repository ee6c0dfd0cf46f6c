using System.Diagnostics;

namespace Evnoren.App.Tests
{
    /// <summary>Starts the app as the phone host does (stubs/Phone), feeds it lines as the engine and the user, and returns what it printed.</summary>
    public static class Phone
    {
        public static readonly string Install = AppContext.BaseDirectory.Replace("tests/Evnoren.App.Tests", "stubs/Phone");

        /// <summary>A fresh folder; the host keeps isolated storage and the picture library under it.</summary>
        public static string NewHome() => Directory.CreateTempSubdirectory("phone").FullName;

        public static string Run(string lines, string home = null, string install = null)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(install ?? Install, "Phone.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment["XDG_DATA_HOME"] = home ?? NewHome();
            using var host = Process.Start(start);
            host.StandardInput.Write(lines.Replace("; ", "\n") + "\n");
            host.StandardInput.Close();
            string output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            Assert.True(host.ExitCode == 0, output);
            return output;
        }

        /// <summary>Asserts that the output holds these lines in this order.</summary>
        public static void Shows(string output, params string[] lines)
        {
            int at = 0;
            foreach (string line in lines)
            {
                int found = output.IndexOf(line + "\n", at);
                Assert.True(found >= 0, "missing '" + line + "' after position " + at + " in:\n" + output);
                at = found + line.Length;
            }
        }
    }
}
