using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExpressKasseHandelNet;
using IxnoNo;
using LorsaLio.Module;
using PrisaLor.Tests;

namespace ExpressKasseHandelNet.Tests
{
    /// <summary>
    /// The till as a cashier has it: PrisaLor on :8001 with its database (the server tests' fixture) holding a cashier,
    /// a category with three articles, an EAN and a scale price format; an X display (Xvfb) and the program's own start
    /// (Program.Start, the Login form in Application.Run) on its own UI thread. The tests click and type through it.
    /// </summary>
    public class Till : PrisaLorServer
    {
        public const string Pin = "4711";
        public const string ColaEan = "4001234567890";
        public const string WaterEan = "4001234567906";

        private readonly string _bin = Path.Combine(Path.GetTempPath(), "kasse-till-" + Guid.NewGuid().ToString("N"));
        private Process _display;
        private Process _listener;
        private readonly Thread _ui;
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim();

        public override int Port => 8001;

        public Login Login { get; private set; }

        public Till()
        {
            TaxesModule.SaveTax(new Tax { Name = "MwSt", Description = "19 %", TaxValue = 19 }).Wait();
            CategoriesModule.SaveCategory(new Category { Name = "Getränke", Color = "#88CCFF", Mode = Category.CategoryDrinksMode }).Wait();
            ProductsModule.SaveProduct(new Product { Plu = "100", Name = "Cola", Price = 2.5f, TaxId = 1, Tax = 19, CategoryId = 1 }).Wait();
            ProductsModule.SaveProduct(new Product { Plu = "101", Name = "Wasser", Price = 1.8f, TaxId = 1, Tax = 19, CategoryId = 1 }).Wait();
            ProductsModule.SaveProduct(new Product { Plu = "102", Name = "Freipreis", TaxId = 1, Tax = 19, CategoryId = 1, HasVariablePrice = true }).Wait();
            UsersModule.SaveUser(new User { Name = "Anna", Login = "anna", Password = Pin,
                Settings = Enumerable.Repeat(true, Constants.UserSettingsArrayLength).ToList() }).Wait();
            Sql($"INSERT INTO settings.tbl_barcode_to_product (Barcode, ProductId) VALUES ('{ColaEan}', 1), ('{WaterEan}', 2)");
            Sql("INSERT INTO settings.tbl_barcodeformat (BarcodeFormatName, BarcodeFormatPrefix, BarcodeFormatLength, BarcodeFormatTaxID, BarcodeFormatTax) VALUES ('Waage', '22', 13, 1, 19)");
            Sql("INSERT INTO settings.tbl_barcodeformatfields (BarcodeFormatID, BarcodeFormatFieldTyp, BarcodeFormatFieldStart, BarcodeFormatFieldStop) VALUES (1, 1, 9, 12)");
            Sql("INSERT INTO settings.tbl_config (Setting, Value) VALUES ('CUSTOMER_DISPLAY_HANDLE', 'Nicht vorhanden'), ('CASH_DRAWER_PORT', 'An Rechnungsdrucker angeschlossen')");
            PrinterDriversModule.SavePrinterDriver(new PrinterDriver
            {
                Name = "Bon", WinHandle = "kasse_bon", LineCharCount = 42, InitPrinterCommand = new byte[] { 27, 64 },
                CutPaperCommand = new byte[] { 27, 105 }, LineFeedCommand = new byte[] { 10 }, OpenCashDrawerCommand = new byte[] { 27, 112, 0, 120, 120 },
                SetTextAlignCommand = new byte[] { 27, 97 }, SetPrintModeCommand = new byte[] { 27, 33 }, SetCharsetCommand = new byte[] { 27, 116 },
                SetLineSpacingCommand = new byte[] { 27, 51 }, SetDefaultLineSpacingCommand = new byte[] { 27, 50 }, AlignLeft = 48, AlignCenter = 49, AlignRight = 50
            }).Wait();
            SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEFAULT_PRINTER_ID",
                PrinterDriversModule.GetPrinterDriverByName("Bon").Result.Id.ToString())).Wait();
            // the server reads master data and settings at its start
            StopServer();
            StartServer();
            StartListener();
            var session = Post("/LoginPlebUser", "{\"PotzWord\":\"" + Pin + "\"}").Body.Trim('"');
            Directory.CreateDirectory(Path.Combine(_bin, "tse"));
            Post("/FirstRunTse?me=" + session, "{\"AdminPin\":\"MTIzNDU=\",\"AdminPuk\":\"MTIzNDU2\",\"TimeAdminPin\":\"MTExMTE=\"," +
                                               "\"TimeAdminPuk\":\"MTExMTEx\",\"DevicePath\":\"" + Path.Combine(_bin, "tse") + "\",\"ClientId\":\"REG1\"}");

            StartDisplay();
            _ui = new Thread(() =>
            {
                Program.Start();
                Login = new Login();
                Login.Shown += (s, e) => _ready.Set();
                Application.Run(Login);
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.IsBackground = true;
            _ui.Start();
            if (!_ready.Wait(TimeSpan.FromSeconds(60))) throw new InvalidOperationException("Login form not shown");
        }

        private void StartDisplay()
        {
            for (var number = 90 + Process.GetCurrentProcess().Id % 50; ; number++)
            {
                if (File.Exists("/tmp/.X11-unix/X" + number) || File.Exists("/tmp/.X" + number + "-lock")) continue;
                _display = Process.Start(new ProcessStartInfo("Xvfb", $":{number} -screen 0 1920x1080x24 -nolisten tcp") { UseShellExecute = false });
                WaitFor(() => { if (!File.Exists("/tmp/.X11-unix/X" + number)) throw new IOException(); },
                    () => _display.HasExited ? "Xvfb ended" : null);
                Environment.SetEnvironmentVariable("DISPLAY", ":" + number);
                return;
            }
        }

        /// <summary>The device listener on :8005, with an "lp" on its PATH that appends each print job to Printed.</summary>
        private void StartListener()
        {
            Directory.CreateDirectory(_bin);
            File.WriteAllText(Path.Combine(_bin, "lp"), "#!/bin/sh\ncat >> \"" + Path.Combine(_bin, "printed") + "\"\n");
            Start("chmod", "+x " + Path.Combine(_bin, "lp"), null).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", _bin + ":" + path);
            _listener = Start("mono", Exe("014_Cassini40Infrastructure", "PosDeviceListener.exe"), null);
            Environment.SetEnvironmentVariable("PATH", path);
            WaitFor(() => new System.Net.Sockets.TcpClient().Connect("127.0.0.1", 8005), () => _listener.HasExited ? "listener ended" : null);
        }

        /// <summary>What the receipt printer got so far (the print jobs are sent in the background).</summary>
        public string Printed()
        {
            Thread.Sleep(500);
            var file = Path.Combine(_bin, "printed");
            return File.Exists(file) ? File.ReadAllText(file, System.Text.Encoding.GetEncoding("ISO-8859-1")) : string.Empty;
        }

        public override void Dispose()
        {
            try { On(() => Application.ExitThread()); } catch (Exception) { }
            _ui?.Join(5000);
            if (_display != null && !_display.HasExited) _display.Kill();
            Stop(_listener);
            base.Dispose();
            try { Directory.Delete(_bin, true); } catch (Exception) { }
        }

        /// <summary>Runs on the UI thread and waits for it.</summary>
        public T On<T>(Func<T> work) => (T)Login.Invoke(work);

        public void On(Action work) => Login.Invoke(work);

        public T Form<T>(string name) where T : Form => On(() => Application.OpenForms.Cast<Form>().OfType<T>().LastOrDefault(f => f.Name == name));

        public SalesPage Page => Form<SalesPage>("SalesPage");

        public static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        /// <summary>Clicks a button and waits until its handler has returned.</summary>
        public void Click(Form form, string button) => On(() => Control<Button>(form, button).PerformClick());

        /// <summary>Clicks a button whose handler opens a modal dialog; returns the dialog while the handler waits for it.</summary>
        public Form ClickToDialog(Form form, string button)
        {
            var before = On(() => Application.OpenForms.Cast<Form>().ToList());
            Login.BeginInvoke(new Action(() => Control<Button>(form, button).PerformClick()));
            return WaitForDialog(before);
        }

        public Form WaitForDialog(List<Form> before)
        {
            for (var i = 0; i < 300; i++)
            {
                var dialog = On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible));
                if (dialog != null) return dialog;
                Thread.Sleep(100);
            }
            throw new TimeoutException("no dialog opened");
        }

        /// <summary>The text of a MessageBox (Mono's MessageBoxForm keeps it in msgbox_text).</summary>
        public string MessageText(Form messageBox) =>
            On(() => (string)messageBox.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(messageBox));

        /// <summary>Answers a dialog with the button that carries the result, as the cashier does; waits until it is closed.</summary>
        public void Answer(Form dialog, DialogResult result)
        {
            On(() =>
            {
                var button = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
                if (button != null) button.PerformClick();
                else dialog.DialogResult = result;
            });
            for (var i = 0; i < 100 && On(() => Application.OpenForms.Cast<Form>().Contains(dialog)); i++) Thread.Sleep(50);
        }

        private static readonly MethodInfo OnPreviewKeyDown = typeof(Control).GetMethod("OnPreviewKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>A key press on the shopping cart, where the keyboard-wedge scanner's keys arrive.</summary>
        public void Key(Keys keyData) =>
            On(() => OnPreviewKeyDown.Invoke(Control<DataGridView>(Page, "ShoppingCartDisplay"), new object[] { new PreviewKeyDownEventArgs(keyData) }));

        /// <summary>A scanner's keys: digits, '_' and '\r' for Return; a scan starts after a pause, as a cashier's scans do.</summary>
        public void Scan(string keys)
        {
            Thread.Sleep(250);
            foreach (var key in keys) Key(key == '\r' ? System.Windows.Forms.Keys.Return : (Keys)key);
        }

        /// <summary>Scanner keys whose last key opens a dialog (a MessageBox); returns the dialog.</summary>
        public Form ScanToDialog(string keys)
        {
            Scan(keys.Substring(0, keys.Length - 1));
            var before = On(() => Application.OpenForms.Cast<Form>().ToList());
            var grid = On(() => Control<DataGridView>(Page, "ShoppingCartDisplay"));
            Login.BeginInvoke(new Action(() => OnPreviewKeyDown.Invoke(grid, new object[] { new PreviewKeyDownEventArgs(System.Windows.Forms.Keys.Return) })));
            return WaitForDialog(before);
        }

        /// <summary>Types on the till's number keys (Num0..Num9 and the decimal key).</summary>
        public void NumKeys(string digits)
        {
            foreach (var digit in digits) Click(Page, char.IsDigit(digit) ? "Num" + digit : "NumDelimiter");
        }

        /// <summary>The lines of the shopping cart as the cashier sees them: count, name, price.</summary>
        public List<string> Cart() => On(() => Control<DataGridView>(Page, "ShoppingCartDisplay").Rows.Cast<DataGridViewRow>()
            .Select(r => $"{r.Cells[0].FormattedValue} {r.Cells[1].FormattedValue} {r.Cells[2].FormattedValue}").ToList());

        public string Sum() => On(() => Control<Label>(Page, "labelSum").Text);
    }
}
