using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PosDeviceListener.Tests
{
    /// <summary>
    /// Bondrucker-Stand-in hinter einer rohen CUPS-Warteschlange.
    /// </summary>
    public sealed class PrinterFixture : IDisposable
    {
        public const string Queue = "kasse_pdl_test";
        public readonly string OutputFile = Path.Combine(Tools.TempDirectory(), "printer.out");
        private readonly Process _printer;

        public PrinterFixture()
        {
            var port = Tools.FreePort();
            _printer = Tools.Mono("ReceiptPrinter.exe", port.ToString(), "\"" + OutputFile + "\"");
            _printer.StandardOutput.ReadLine();
            using (var queue = Tools.Start("sh", "cups-queue.sh " + Queue + " " + port))
            {
                queue.WaitForExit(60000);
                Assert.True(queue.ExitCode == 0, queue.StandardError.ReadToEnd());
            }
        }

        public byte[] PrintedAfter(long offset, int count)
        {
            byte[] printed = new byte[0];
            Tools.WaitFor(() => File.Exists(OutputFile) && (printed = ReadShared()).Length >= offset + count);
            return printed.Skip((int)offset).ToArray();
        }

        public long Length => File.Exists(OutputFile) ? ReadShared().Length : 0;

        private byte[] ReadShared()
        {
            using (var stream = new FileStream(OutputFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public void Dispose()
        {
            Tools.Kill(_printer);
            Tools.Start("lpadmin", "-x " + Queue).WaitForExit(10000);
            Directory.Delete(Path.GetDirectoryName(OutputFile), true);
        }
    }

    [Collection("listener")]
    public class DeviceTests : IClassFixture<PrinterFixture>
    {
        private readonly PrinterFixture _printer;

        public DeviceTests(PrinterFixture printer)
        {
            _printer = printer;
        }

        [Fact]
        public void Print_SendsRawBytesThroughCupsToThePrinter()
        {
            var payload = new byte[] { 27, 64, 0, 255, (byte)'B', (byte)'o', (byte)'n', 10, 29, 86, 0 };
            var before = _printer.Length;

            var answer = ListenerFixture.Post("print", new { PrinterName = PrinterFixture.Queue, Payload = payload });

            Assert.Equal("\"" + PrinterFixture.Queue + "\"", answer);
            Assert.Equal(payload, _printer.PrintedAfter(before, payload.Length));
        }

        [Fact]
        public void PrinterTest_PrintsTestTextThenFeedAndCut()
        {
            var before = _printer.Length;

            ListenerFixture.Get("printers/test/" + PrinterFixture.Queue);

            var expected = System.Text.Encoding.ASCII.GetBytes("TEST DRUCK").Concat(new byte[] { 10, 10, 10, 10, 10, 27, 105 }).ToArray();
            Assert.Equal(expected, _printer.PrintedAfter(before, expected.Length));
        }

        [Fact]
        public void Printers_ListsTheCupsQueues()
        {
            var printers = JArray.Parse(ListenerFixture.Get("printers"));

            Assert.Contains(printers, p => (string)p["PrinterName"] == PrinterFixture.Queue);
        }

        [Fact]
        public void SerialCashDrawer_WritesTheKickPulseToThePort()
        {
            var dir = Tools.TempDirectory();
            string drawer = Path.Combine(dir, "drawer"), reader = Path.Combine(dir, "reader");
            var socat = Tools.Start("socat", "pty,raw,echo=0,link=" + drawer + " pty,raw,echo=0,link=" + reader);
            try
            {
                Tools.WaitFor(() => File.Exists(drawer) && File.Exists(reader));
                using (var stream = new FileStream(reader, FileMode.Open, FileAccess.Read))
                {
                    var read = Task.Run(() =>
                    {
                        var buffer = new byte[5];
                        for (var n = 0; n < 5;)
                            n += stream.Read(buffer, n, 5 - n);
                        return buffer;
                    });

                    var answer = ListenerFixture.Post("SerialCashDrawer", new { PrinterName = drawer });

                    Assert.Equal("\"" + drawer + "\"", answer);
                    Assert.True(read.Wait(10000));
                    Assert.Equal(new byte[] { 27, 112, 0, 120, 120 }, read.Result);
                }
            }
            finally
            {
                Tools.Kill(socat);
                Directory.Delete(dir, true);
            }
        }
    }
}
