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

        private Process _display;
        private Process _terminal;
        private readonly Thread _ui;
        private readonly ManualResetEventSlim _ready = new ManualResetEventSlim();

        public override int Port => 8001;

        public Login Login { get; private set; }

        public Till()
        {
            try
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
                var printer = PrinterDriversModule.GetPrinterDriverByName("Bon").Result.Id.ToString();
                SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("DEFAULT_PRINTER_ID", printer)).Wait();
                SettingsParameterModule.SaveSettingsParameter(new SettingsParameter("SECONDARY_PRINTER_ID", printer)).Wait();
                var terminalPort = FreePort();
                _terminal = StartTerminal(terminalPort, 200);
                Sql("INSERT INTO settings.tbl_config (Setting, Value) VALUES ('ZVT_EMBEDDED_TERMINAL', 'True'), ('NETWORK_ZVT', 'True'), " +
                    $"('ZVT_IP_ADDRESS', '127.0.0.1'), ('ZVT_NETWORK_PORT', '{terminalPort}')");
                // the server reads master data and settings at its start
                StopServer();
                StartServer();
                StartListener();
                StartDisplay();
                _ui = new Thread(() =>
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.ThreadException += (s, e) => { lock (UiErrors) UiErrors.Add(e.Exception); };
                    Program.Start();
                    Login = new Login();
                    Login.Shown += (s, e) => _ready.Set();
                    Application.Run(Login);
                });
                _ui.SetApartmentState(ApartmentState.STA);
                _ui.IsBackground = true;
                _ui.Start();
                if (!_ready.Wait(TimeSpan.FromSeconds(60))) throw new InvalidOperationException("Login form not shown");
                LogIn(Pin);
                InitialiseTse();
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        public List<string> TseMessages { get; } = new List<string>();

        /// <summary>Exceptions that a handler let through to the message loop.</summary>
        public List<Exception> UiErrors { get; } = new List<Exception>();

        public string TsePath { get; private set; }

        /// <summary>
        /// The TSE set up as the office does it: Office, TSE, the path of the mounted TSE, the register's name, the four
        /// PINs/PUKs in their popups, Initialise (once before the PINs are given, which the form refuses).
        /// </summary>
        private void InitialiseTse()
        {
            var office = ClickToDialog(Page, "Office");
            var tse = ClickToDialog(office, "OpenTseSettings");
            On(() =>
            {
                // the form offers the mounted drives; under Mono on Linux that is "/" (the TSE stand-in keeps its files there)
                var drives = Control<ComboBox>(tse, "DriveLetterBox");
                drives.SelectedIndex = 0;
                TsePath = drives.Text;
                Control<TextBox>(tse, "ClientIdText").Text = "KASSE1";
            });
            foreach (var file in new[] { "tse.state", "tse.log" }) File.Delete(Path.Combine(TsePath, file));
            var refusal = ClickToDialog(tse, "InitButton");
            TseMessages.Add(MessageText(refusal));
            Answer(refusal, DialogResult.OK);
            foreach (var (button, pin) in new[] { ("AdminPinButton", "12345"), ("AdminPukButton", "123456"), ("TimeAdminPinButton", "11111"), ("TimeAdminPukButton", "111111") })
            {
                var popup = ClickToDialog(tse, button);
                On(() => Control<TextBox>(popup, "PinText").Text = pin);
                On(() => Control<Button>(popup, "Accept").PerformClick());
            }
            Click(tse, "InitButton");
            TseMessages.Add(On(() => Control<RichTextBox>(tse, "RichStatusBox").Text));
            Answer(tse, DialogResult.Cancel);
            Answer(office, DialogResult.Cancel);
        }

        public void LogIn(string pin)
        {
            On(() => Control<TextBox>(Login, "PinText").Text = pin);
            Click(Login, "LoginButton");
        }

        /// <summary>Sells an article by its tile in the first category.</summary>
        public void Sell(string product)
        {
            Click(Page, "buttonToCategories");
            Click(Page, "buttonCategory1");
            Click(Page, On(() => Page.Controls.Find("TableLayoutProducts", true)[0].Controls.Cast<Control>().First(c => c.Visible && c.Text == product).Name));
        }

        private void StartDisplay()
        {
            for (var number = 90 + Process.GetCurrentProcess().Id % 50; ; number++)
            {
                if (File.Exists("/tmp/.X11-unix/X" + number) || File.Exists("/tmp/.X" + number + "-lock")) continue;
                // Xvfb ends after the test process: stopped earlier, Mono's open X connection would end the process
                _display = Process.Start(new ProcessStartInfo("sh", $"-c \"Xvfb :{number} -screen 0 1920x1080x24 -nolisten tcp & x=$!; " +
                    $"while kill -0 {Process.GetCurrentProcess().Id} 2>/dev/null; do sleep 1; done; kill $x\"") { UseShellExecute = false });
                WaitFor(() => { if (!File.Exists("/tmp/.X11-unix/X" + number)) throw new IOException(); },
                    () => _display.HasExited ? "Xvfb ended" : null);
                Environment.SetEnvironmentVariable("DISPLAY", ":" + number);
                return;
            }
        }

        public override void Dispose()
        {
            try { On(() => Application.ExitThread()); } catch (Exception) { }
            _ui?.Join(5000);
            Stop(_terminal);
            foreach (var file in new[] { "tse.state", "tse.log" }) File.Delete(Path.Combine(TsePath ?? Bin, file));
            base.Dispose();
        }

        /// <summary>Closes the dialogs a failed test left open, so that the next test starts on the sales page.</summary>
        public void CloseDialogs()
        {
            foreach (var dialog in On(() => Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList()))
                Answer(dialog, DialogResult.Cancel);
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
        public Form ClickToDialog(Form form, string button) => ToDialog(() => Control<Button>(form, button).PerformClick());

        private readonly Dictionary<Form, ManualResetEventSlim> _handlers = new Dictionary<Form, ManualResetEventSlim>();

        /// <summary>Starts work on the UI thread that opens a modal dialog; returns the dialog.</summary>
        private Form ToDialog(Action work)
        {
            var before = On(() => Application.OpenForms.Cast<Form>().ToList());
            var done = new ManualResetEventSlim();
            Login.BeginInvoke(new Action(() => { try { work(); } finally { done.Set(); } }));
            var dialog = WaitForDialog(before);
            lock (_handlers) _handlers[dialog] = done;
            return dialog;
        }

        /// <summary>Waits until the dialog is closed and the handler that opened it has returned.</summary>
        public void WaitClosed(Form dialog)
        {
            for (var i = 0; i < 200 && On(() => Application.OpenForms.Cast<Form>().Contains(dialog)); i++) Thread.Sleep(50);
            ManualResetEventSlim done;
            lock (_handlers) _handlers.TryGetValue(dialog, out done);
            done?.Wait(TimeSpan.FromSeconds(30));
        }

        public Form WaitForDialog(List<Form> before)
        {
            for (var i = 0; i < 300; i++)
            {
                var dialog = On(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible));
                if (dialog != null) return dialog;
                lock (UiErrors) if (UiErrors.Count > 0) throw new InvalidOperationException("the handler failed", UiErrors.Last());
                Thread.Sleep(100);
            }
            throw new TimeoutException("no dialog opened; open: " + On(() => string.Join(", ", Application.OpenForms.Cast<Form>().Select(f => f.Name + (f.Visible ? "" : " (hidden)")))));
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
            WaitClosed(dialog);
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
            var grid = On(() => Control<DataGridView>(Page, "ShoppingCartDisplay"));
            return ToDialog(() => OnPreviewKeyDown.Invoke(grid, new object[] { new PreviewKeyDownEventArgs(System.Windows.Forms.Keys.Return) }));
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
