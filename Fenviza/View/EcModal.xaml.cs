/*
 * Runs a card payment for the current bill total on a ZVT card terminal and shows progress by
 * inserting text lines at the top of the EcCaption list. The constructor chooses one of two paths
 * from the payment message. The embedded path opens an SSL socket and then logs in, reads a card,
 * pays and logs out, awaiting each step in turn. The other path builds a serial or network
 * ZvtCommunication, optionally registers, and starts an asynchronous payment whose outcome arrives
 * in PayAsyncCallback. Success sets DialogResult to true; failure re-enables Ecok. The static
 * communication object is shared with Cancel_Click, which disposes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CyriLix.ViewModel;
using IxnoNo.Messages;
using Cynox.ZvtEcrInterface;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections;
using QUALARA.Configuration.Log;
using QUALARA.Error;
using QUALARA.IO.Connections;
using QUALARA.IO.Protocols.ZVT;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.Shared.IO.Connections;
using Wiffzack.Diagnostic.Log;
using Wiffzack.Devices.CardTerminals.Commands;
using Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters;
using static Wiffzack.Devices.CardTerminals.Protocols.ZVT.ApplicationLayer.Parameters.TLV;
using WindowsNative;
using ZvtEcrInterface;
using Cursor = System.Windows.Forms.Cursor;
using Cursors = System.Windows.Forms.Cursors;

namespace Fenviza.View
{
    /// <summary>
    /// Status-info command whose HasGirocard flag starts false and can only be set inside the
    /// class; ExecuteEmbedded registers an instance with ZVTMessageFactory.CustomCommands before
    /// reading the card.
    /// </summary>
    class MyStatusInfo : ZVTStatusInfoCommand
    {
        public  bool HasGirocard { get; private set; }
        public MyStatusInfo()
        {
            HasGirocard = false;
        }
    }

    /// <summary>
    /// Interaktionslogik für EcModal.xaml
    /// </summary>
    public partial class EcModal
    {
        /// <summary>
        /// Supplies the connection settings (IP, port, serial port, baud rate, stop bits) and the
        /// flags that choose the payment path; ExecuteEmbedded also writes the printed text into
        /// its PrintableBlob.
        /// </summary>
        private readonly EcPaymentMessage _paymentMessage;
        private ZvtPaymentResult _result;
        private Exception                  _paymentException;
        /// <summary>
        /// Static, so every dialog instance shares it; each ExecuteNew call replaces it, and
        /// Cancel_Click disposes whichever instance was created last.
        /// </summary>
        private static ZvtCommunication    _communication;      // Object for ZVT communication
        private static TextWriter          _writer;             // Standard output object    

        public delegate void UpdateTextCallback(string line);

        /// <summary>
        /// The payment starts inside the constructor, after InitializeComponent, so the EcCaption
        /// list already exists when progress lines arrive. The Task from ExecuteEmbedded is not
        /// awaited, so the constructor returns once that method reaches its first incomplete await.
        /// </summary>
        public EcModal(EcPaymentMessage message)
        {
            InitializeComponent();
            _paymentMessage = message;
            if (_paymentMessage.ZvtEmbeddedTerminal)
                ExecuteEmbedded();
            else ExecuteNew();
        }

        /// <summary>
        /// Set by the polling task in Execute to its own thread, so that Execute and EcManualOk can
        /// abort it.
        /// </summary>
        private Thread _messageThread = null;

        /// <summary>
        /// Completion handler passed to PayAsync, where a null result means the terminal could not
        /// be reached. Both branches behave the same way. On failure it writes a failure line and
        /// then the detail; because UpdateText inserts at index 0, the detail ends up above. On
        /// success it writes "Erfolg!" and sets DialogResult to true.
        /// </summary>
        private void PayAsyncCallback(ZvtPaymentResult result, Exception ex)
		{
			if (_paymentMessage.RegistrationRequired)
			{
				if (result == null || !result.Success)
				{
					Ecok.IsEnabled = true;
					EcCaption.Dispatcher.Invoke(new UpdateTextCallback(UpdateText), new object[] { "Fehlgeschalgen" });
					EcCaption.Dispatcher.Invoke(new UpdateTextCallback(UpdateText), new object[] { result?.ProtocolSpecificErrorDescription ?? "Porteinstellungen Falsch/Unerreichbar" });
					return;
				}
				
				EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Erfolg!" });
				
				DialogResult = true;
			}
			else
			{
				if (result == null || !result.Success)
				{
					Ecok.IsEnabled = true;
					EcCaption.Dispatcher.Invoke(new UpdateTextCallback(UpdateText), new object[] { "Fehlgeschalgen" });
					if (result == null)
					{
						EcCaption.Dispatcher.Invoke(new UpdateTextCallback(UpdateText), new object[] { "Porteinstellungen Falsch/Unerreichbar" });
					}
					else
					{
						EcCaption.Dispatcher.Invoke(new UpdateTextCallback(UpdateText), new object[] { result.ProtocolSpecificErrorDescription });
					}
				}
				else
				{
					EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Erfolg!" });
					DialogResult = true;
				}
			}


		}

        /// <summary>
        /// Steps run in a fixed order: connect, login, read card, pay, logout. A failed connect or
        /// login returns at once and shows the reason.
        /// </summary>
        private async Task ExecuteEmbedded()
        {
            var cfg = AppConfig.getInstance();
            // Resets the shared app configuration to its defaults, then turns off all four log
            // levels.
            cfg.SetDefault();
            LogConfig.getInstance().LogDebugs = false;
            LogConfig.getInstance().LogWarnings = false;
            LogConfig.getInstance().LogErrors = false;
            LogConfig.getInstance().LogFatals = false;

            // Sets the bit with value 2 in PaymentType and leaves the other bits as they are.
            cfg.ZVTConfiguration.PaymentType |= 2;
            // The port is parsed as a ushort through its string form, so a value outside 0–65535
            // throws here.
            var tcpConfiguration = new QUALARA.Configuration.App.Sections.TCPConfiguration
            {
                IPAddress = _paymentMessage.ZvtIpAddress,
                Port = ushort.Parse( _paymentMessage.ZvtNetworkPort.ToString()),
                IsSSL = true,
                ConnectionTimeoutMs = 5000,
                ReceiveTimeoutMs = 5000
            };
            EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Netzwerkverbindung wird aufgebaut" });
            var connection = 
                new SSLClientConnection(tcpConfiguration);
            var err = connection.Connect();
            if (err != AppError.APP_OK) { EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Verbindung fehlgeschlagen" }); return; }
            var service = new ZVTService(new ZVTSocketProtocol(connection, 512));
            // The blob is cleared first and each PrintEvent then appends to it, so afterwards it
            // holds all the text printed during this run, in order.
            _paymentMessage.PrintableBlob = string.Empty;
            service.PrintEvent += (s) =>
            {
                _paymentMessage.PrintableBlob += s;
            };
            EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Anmeldung am Terminal" });
            err = await service.ExecuteCommandAsync(new ZVTLoginCommand(cfg.ZVTConfiguration.ZVTLogInConfiguration));
            if (err != AppError.APP_OK) { EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Anmeldung fehlgeschlagen" }); return; }
            var readCardCommand = new ZVTReadCardCommand((byte)30 ,(byte) 7);
            MyStatusInfo customInfo = new MyStatusInfo();
            ZVTMessageFactory.CustomCommands.Add(customInfo);



            // A failed card read skips the payment but still reaches the logout below.
            var readCardError = await service.ExecuteCommandAsync(readCardCommand);
            if (readCardError != AppError.APP_OK)
            {
                EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Karte nicht lesbar" });
            }
            else
            {
                // Converts the bill to cents: the sum of Price × Count is formatted with two
                // decimals and its separator is removed. Example: 2 × 3.50 + 1 × 1.25 = 8.25
                // becomes "8.25" (or "8,25"), then "825", then 825.
                var amount = (uint)int.Parse(new ViewModelLocator().Main.SalesPage.Billing.BillingItems.Sum(x => x.Price * x.Count)
                    .ToString("F2").Replace(".", "").Replace(",", ""));
                var payCommand = new ZVTPayCommand(amount.ToString());
            
                var payError = await service.ExecuteCommandAsync(payCommand);
                if (payError != AppError.APP_OK)
                {
                    EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Zahlung Fehlgeschlagen" });
                }
                else EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Zahlung Erfolgreich" });

            }
            // Runs after both a successful and a failed payment; it is skipped only when connect
            // or login failed.
            EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Abmeldung" });
            await service.ExecuteCommandAsync(new ZVTLogoutCommand());

        }

        private void ExecuteNew()
        {
            // Console output is the log sink for ZvtCommunication, at the highest log level.
            _writer = Console.Out;      // Standard output object

            StopBits stopBits = StopBits.None;
            // Example: "1.5" gives OnePointFive, while "2", "3" or any unlisted value gives Two.
            switch (float.Parse(_paymentMessage.StopBits))
            {
                case 0: stopBits = StopBits.None;
                    break;
                case 1: stopBits = StopBits.One;
                    break;
                case 1.5f: stopBits = StopBits.OnePointFive;
                    break;
                case 2: stopBits = StopBits.Two;
                    break;
                default: stopBits = StopBits.Two;
                    break;
            }
            EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Port Initialisirung" });
            // NetworkZvt chooses the connection type; the serial connection uses no parity and
            // parses the baud rate from a string.
            if (_paymentMessage.NetworkZvt)
            {
                _communication = new ZvtCommunication(new ZvtNetworkSettings(_paymentMessage.ZvtIpAddress,
                        _paymentMessage.ZvtNetworkPort), _writer, LogLevel.MaxLevel);
            }
            else
            {
                _communication = new ZvtCommunication(new ZvtSerialPortSettings(_paymentMessage.EcPort, int.Parse(_paymentMessage.BaudRate), Parity.None,
                    stopBits), _writer, LogLevel.MaxLevel);
            } 

            if (_paymentMessage.RegistrationRequired)
            {
                EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Anmeldung am Terminal" });
                // Registration is requested before PayAsync is called.
                _communication.Register(null);
            }

            EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { "Zahlvorgang einleiten, Teminalanweisungen folgen" });
            // Uses the same cents conversion as ExecuteEmbedded. The outcome is handled in
            // PayAsyncCallback, not here.
            _communication.PayAsync(
                (uint)int.Parse(new ViewModelLocator().Main.SalesPage.Billing.BillingItems.Sum(x => x.Price * x.Count)
                    .ToString("F2").Replace(".", "").Replace(",", "")), PayAsyncCallback);



		}


        /// <summary>
        /// Sends a registration with a PAT_OPT container only when that container has sub-items,
        /// otherwise with an empty list. Any exception is caught and ignored, and the cursor is
        /// reset to the default in every case.
        /// </summary>
        private static void Register()
        {
            try
            {
                var tlvItems = new List<TLVItem>();

                // PAT_OPT (ZVT specification chapter 20.3)
                var patOpt = new TLVItem(new TLVTag(TagValue.PAT_OPT), null);
                // Add the container for the PAT_OPT to the list
                if (patOpt.SubItems.Any())
                {
                    tlvItems.Add(patOpt);
                }

                // Does nothing when no communication object has been created yet.
                _communication?.Register(tlvItems);
            }

            catch (Exception)
            {
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Inserting at index 0 puts the newest line on top. It touches a control, which is why
        /// callers go through EcCaption.Dispatcher.Invoke.
        /// </summary>
        private void UpdateText(string line)
        {
            EcCaption.Items.Insert(0, new TextBlock() { Text = line, Foreground = new SolidColorBrush(Colors.Black) });
        }


        /// <summary>
        /// Runs a payment through ZvtUtility on the given serial port while a background task shows
        /// the latest terminal message. On success it closes with true; on failure it stops the
        /// poller, re-enables Ecok and lists all messages with the error message on top.
        /// </summary>
        private async Task Execute(string serialPort)
        {
            _messageThread = null;
            try
            {

                // The loop has no exit condition; it ends only when _messageThread is aborted.
                var messagePolling = new Task(() =>
                    {
                        _messageThread = Thread.CurrentThread;
                        var lastMessage = string.Empty;
                        while (true)
                        {
                            try
                            {
                                // Checks every 1.5 seconds and shows the last message only when it
                                // differs from the one shown before. An empty Messages collection
                                // makes Last throw, which the catch absorbs.
                                if (!lastMessage.Equals(ZvtUtility.Messages.Last()))
                                {
                                    EcCaption.Dispatcher.Invoke(new UpdateTextCallback(this.UpdateText), new object[] { ZvtUtility.Messages.Last() });
                                    lastMessage = ZvtUtility.Messages.Last();
                                }
                                Thread.Sleep(1500);
                            }
                            catch (Exception e)
                            {
                            }

                        }
                    }
                );
                messagePolling.Start();
            
                // The amount goes through the same cents conversion as above, passed as an int.
                var res = await Task.Run(() => ZvtUtility.ProcessPayment(
                    int.Parse(new ViewModelLocator().Main.SalesPage.Billing.BillingItems.Sum(x => x.Price * x.Count)
                        .ToString("F2").Replace(".", "").Replace(",", "")),
                    serialPort));
                if (res == true)
                {
                DialogResult = true;
                _messageThread.Abort();
                return;
            }
            else
            {
                _messageThread.Abort();
                Ecok.IsEnabled = true;
                // Each message is inserted at index 0, so the list appears in reverse order; the
                // error message is inserted last and therefore sits on top.
                foreach (string str in ZvtUtility.Messages)
                {
                    EcCaption.Items.Insert(0, new TextBlock() { Text=str,Foreground=new SolidColorBrush(Colors.Black)});
                }
                EcCaption.Items.Insert(0,new TextBlock() { Text = ZvtUtility.ErrorMessage,Foreground=new SolidColorBrush(Colors.Black)});
            }
        }
            catch (Exception e)
            {
            }

        }

        private void ECOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Manual confirmation: closes with true and aborts the poller if Execute started one.
        /// </summary>
        private void EcManualOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            _messageThread?.Abort();
        }
        /// <summary>
        /// Disposes the shared communication object. Any exception, including the one raised when
        /// no object was created, is ignored before the dialog closes with false.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _communication.Dispose();
            }
            catch (Exception ex)
            {
            }

            DialogResult = false;
        }
    }
}
