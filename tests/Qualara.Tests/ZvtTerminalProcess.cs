using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Qualara.Tests
{
    /// <summary>
    /// Startet den ZVT-Terminal-Stand-in (stubs/ZvtTerminal) als eigenen Prozess auf einem freien Port und beendet ihn wieder.
    /// </summary>
    internal sealed class ZvtTerminalProcess : IDisposable
    {
        private readonly Process _process;

        public ushort Port { get; }

        public ZvtTerminalProcess(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZvtTerminal.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo
            {
                FileName = mono ? "mono" : exe,
                Arguments = (mono ? "\"" + exe + "\" " : "") + "--port 0 " + arguments,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            try
            {
                string line = _process.StandardOutput.ReadLine() ?? "";
                Match match = Regex.Match(line, @"listening on 127\.0\.0\.1:(\d+)");
                if (!match.Success)
                {
                    throw new InvalidOperationException("ZvtTerminal did not start: " + line);
                }
                Port = ushort.Parse(match.Groups[1].Value);
                // weitere Ausgaben (APDU-Protokoll) abholen, damit der Puffer nicht volläuft
                System.Threading.Tasks.Task.Run(() => _process.StandardOutput.ReadToEnd());
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                }
                _process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
            _process.Dispose();
        }
    }
}
