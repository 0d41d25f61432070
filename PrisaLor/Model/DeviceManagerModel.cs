/*
 * Gathers the values for a device settings screen. DeviceManagerModel copies the current session
 * configuration into settable properties: customer display, cash drawer, card terminal, TCP
 * devices and receipt options. It also lists the drivers, printers and ports a user can pick from.
 * PrinterDriversModule supplies the driver list, which is wrapped into WrappedPrinterDriver
 * objects. PortDataModel supplies the serial ports and the printer names, read from the local
 * spooler or, for a remote address, from an HTTP endpoint. All of this work happens inside the
 * constructors, so an instance is a snapshot taken when it is created.
 */
using IxnoNo;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using System.Net;
using LorsaLio.Module;
using Newtonsoft.Json;

namespace PrisaLor.Model
{
	/// <summary>
	/// The constructor assigns every property except SecondaryPrinterId and
	/// AvailablePrinters-related arrays come from PortDataModel, so most initializers here are
	/// replaced by configuration values.
	/// </summary>
	public class DeviceManagerModel
	{
		public string CustomerDisplayName { get; set; } = string.Empty;
		public string CustomerDisplayLineSize { get; set; } = string.Empty;
		public string CustomerDisplayGreeting { get; set; } = string.Empty;
		public string CashDrawerPort { get; set; } = string.Empty;
		public bool UseDrawerPullPrinter { get; set; }
		public bool EnableZvt { get; set; }
		public string ZvtPort { get; set; }
		public bool UseMagneticKey { get; set; }
		public string KdsPrinterHandle { get; set; } = string.Empty;
		public WrappedPrinterName[] AvailablePrinters { get; set; }
		public WrappedPrinterDriver[] InstalledPrinters { get; set; }
		public WrappedPrinterName[] CustomerDisplays { get; set; }
		public string DrawerPullPrinter { get; set; } = string.Empty;
		public WrappedPrinterName[] SerialPorts { get; set; }
		public WrappedPrinterName[] CashDrawerPorts { get; set; }
		public bool UseTcpCustomerDisplay { get; set; }
		public string TcpCustomerDisplayHost { get; set; } = string.Empty;
		public string TcpCustomerDisplayPort { get; set; } = string.Empty;
		public bool UseTcpCammeraController { get; set; }
		public string TcpCameraControllerHost { get; set; } = string.Empty;
		public string TcpCameraControllerPort { get; set; } = string.Empty;
		public bool UseTcpOrderStatusDisplay { get; set; }
		public string TcpOrderStatusDisplayHost { get; set; } = string.Empty;
		public string TcpOrderStatusDisplayPort { get; set; } = string.Empty;

		public bool PrintTseQr { get; set; }
		public bool RingBuzzerOnSentBalance { get; set; }
		public bool PrintReceiptPicture { get; set; }
		public string ReceiptPictureUrl { get; set; }
		public bool UseOldLevelSelector { get; set; }

		/// <summary>
		/// Overwritten in the constructor by the configured ZvtBaud, so this "9600" default does
		/// not survive construction; the same holds for ZvtStopBits.
		/// </summary>
		public string ZvtBaud { get; set; } = "9600";
		public string ZvtStopBits { get; set; } = "1";
		public bool ZvtRegistrationRequired { get; set; }
		public bool NetworkZvt { get; set; }
		public string ZvtIpAddress { get; set; }
		public int ZvtNetworkPort { get; set; }

		/// <summary>
		/// Not touched by the constructor, so it stays null until a caller sets it.
		/// </summary>
		public string SecondaryPrinterId { get; set; }

        public bool ZvtEmbeddedTerminal { get; set; }

		public DeviceManagerModel(string ipAddress)
		{
			// Result blocks the calling thread until the driver task finishes; a failed task
			// surfaces here as an AggregateException and the model is not built.
			var drivers = PrinterDriversModule.GetAllPrinterDrivers().Result;
			CashDrawerPort = SessionDispatcher.SharedSession.CurrentConfig.CashDrawerPort;

			CustomerDisplayName = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayHandle;
			// Numeric configuration values are held as text, converted with ToString, as are the
			// TCP ports below.
			CustomerDisplayLineSize = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayCharsProLine.ToString();
			CustomerDisplayGreeting = SessionDispatcher.SharedSession.CurrentConfig.CustomerDisplayStartMessage;
			KdsPrinterHandle = SessionDispatcher.SharedSession.CurrentConfig.KdsPrinterHandle;

			UseMagneticKey = SessionDispatcher.SharedSession.CurrentConfig.UseMagneticKey;
			EnableZvt = SessionDispatcher.SharedSession.CurrentConfig.UseZvtTerminal;
			ZvtPort = SessionDispatcher.SharedSession.CurrentConfig.EcTerminalPort;
			InstalledPrinters = WrapPrinterDrivers(drivers);
			DrawerPullPrinter = SessionDispatcher.SharedSession.CurrentConfig.DrawerPullPrinter;
			UseDrawerPullPrinter = SessionDispatcher.SharedSession.CurrentConfig.UseDrawerPullPrinter;

			// The address decides whether printer names come from this machine or from the remote
			// host; see PortDataModel.
			var portData = new PortDataModel(ipAddress);
			AvailablePrinters = portData.Printers;
			CustomerDisplays = portData.CustomerDisplays;
			SerialPorts = portData.SerialPorts;
			// Copied into a new list so adding the extra entry leaves SerialPorts unchanged; with
			// COM1 and COM3 present, CashDrawerPorts holds three entries with the fixed label
			// last.
			var ports = portData.SerialPorts.ToList();
			ports.Add(new WrappedPrinterName { PrinterName = "An Rechnungsdrucker angeschlossen" });
			CashDrawerPorts = ports.ToArray();


			UseTcpCustomerDisplay = SessionDispatcher.SharedSession.CurrentConfig.UseTcpCustomerDisplay;
			TcpCustomerDisplayHost = SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayHost;
			TcpCustomerDisplayPort = SessionDispatcher.SharedSession.CurrentConfig.TcpCustomerDisplayPort.ToString();

			UseTcpCammeraController = SessionDispatcher.SharedSession.CurrentConfig.UseTcpCammeraController;
			TcpCameraControllerHost = SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerHost;
			TcpCameraControllerPort = SessionDispatcher.SharedSession.CurrentConfig.TcpCameraControllerPort.ToString();

			UseTcpOrderStatusDisplay = SessionDispatcher.SharedSession.CurrentConfig.UseTcpOrderStatusDisplay;
			TcpOrderStatusDisplayHost = SessionDispatcher.SharedSession.CurrentConfig.TcpOrderStatusDisplayHost;
			TcpOrderStatusDisplayPort = SessionDispatcher.SharedSession.CurrentConfig.TcpOrderStatusDisplayPort.ToString();
			PrintTseQr = SessionDispatcher.SharedSession.CurrentConfig.PrintTseQr;
			RingBuzzerOnSentBalance = SessionDispatcher.SharedSession.CurrentConfig.RingBuzzerOnSentBalance;
			UseOldLevelSelector = SessionDispatcher.SharedSession.CurrentConfig.UseOldLevelSelector;

			ReceiptPictureUrl = SessionDispatcher.SharedSession.CurrentConfig.ReceiptPictureUrl;
			PrintReceiptPicture = SessionDispatcher.SharedSession.CurrentConfig.PrintReceiptPicture;

			ZvtBaud = SessionDispatcher.SharedSession.CurrentConfig.ZvtBaud;
			ZvtStopBits = SessionDispatcher.SharedSession.CurrentConfig.ZvtStopBits;
			ZvtRegistrationRequired = SessionDispatcher.SharedSession.CurrentConfig.ZvtRegistrationRequired;

			NetworkZvt = SessionDispatcher.SharedSession.CurrentConfig.NetworkZvt;
			ZvtIpAddress = SessionDispatcher.SharedSession.CurrentConfig.ZvtIpAddress;
			ZvtNetworkPort = SessionDispatcher.SharedSession.CurrentConfig.ZvtNetworkPort;
			ZvtEmbeddedTerminal = SessionDispatcher.SharedSession.CurrentConfig.ZvtEmbeddedTerminal;
		}

		/// <summary>
		/// Produces one wrapper per driver in the same order, mapping WinHandle to PrinterHandle
		/// and IpAdress to PrinterIp.
		/// </summary>
		private static WrappedPrinterDriver[] WrapPrinterDrivers(List<PrinterDriver> toWrap)
		{
			return toWrap.Select(driver => new WrappedPrinterDriver()
			{
				PrinterHandle = driver.WinHandle,
				PrinterId = driver.Id,
				PrinterIp = driver.IpAdress,
				PrinterPort = driver.Port,
				PrinterName = driver.Name
			}).ToArray();
		}
	}

	/// <summary>
	/// Flattened driver data for the settings screen, one per entry returned by
	/// PrinterDriversModule.
	/// </summary>
	public class WrappedPrinterDriver
	{
		public string PrinterHandle { get; set; }
		public int PrinterId { get; set; }
		public int PrinterPort { get; set; }
		public string PrinterIp { get; set; }
		public string PrinterName { get; set; }
	}

	/// <summary>
	/// Wraps a single name so printers, ports and displays share one item shape; its property name
	/// also matches the JSON read from the remote printer endpoint.
	/// </summary>
	public class WrappedPrinterName
	{
		public string PrinterName { get; set; }
	}

	public class PortDataModel
	{
		public WrappedPrinterName[] CustomerDisplays { get; set; }
		public WrappedPrinterName[] Printers { get; set; }
		public WrappedPrinterName[] SerialPorts { get; set; }

		/// <summary>
		/// Both the omitted argument and an explicit null end up as "::1".
		/// </summary>
		public PortDataModel(string ipAddress = "::1")
		{
			var toWrap = new List<WrappedPrinterName>();
			// Serial ports are always read from the local machine, whatever address is given.
			SerialPorts = SerialPort.GetPortNames().Select(port => new WrappedPrinterName() { PrinterName = port }).ToArray();

			if (ipAddress == null)
			{
				ipAddress = "::1";
			}

			if (ipAddress.Replace("::1", "localhost").Replace("127.0.0.1", "localhost").Contains("localhost"))
			{
				toWrap.AddRange(PrinterSettings
						.InstalledPrinters
						.Cast<string>()
						.Select(printer => new WrappedPrinterName { PrinterName = printer
                        }));
			}
			else
			{
				try
				{
					using (WebClient wc = new WebClient())
					{
						var json = wc.DownloadString("http://" + ipAddress.Replace("::1", "localhost") + ":8005/printers");
						// A JSON null deserializes to null, and AddRange then throws, which the
						// catch below handles like any other failure.
						toWrap.AddRange(JsonConvert.DeserializeObject<List<WrappedPrinterName>>(json));
					};
				}
				catch (Exception)
				{
					// Any exception, whether a network error, a bad response or malformed JSON,
					// falls back to the printers installed on this machine.
					toWrap.AddRange(PrinterSettings
						.InstalledPrinters
						.Cast<string>()
						.Select(printer => new WrappedPrinterName { PrinterName = printer
                        }));
				}
			}

			// Printers is copied before the "NICHT VORHANDEN" entry is appended, so only
			// CustomerDisplays ends with that extra choice.
			Printers = toWrap.ToArray();
			toWrap.Add(new WrappedPrinterName { PrinterName = "NICHT VORHANDEN" });
			CustomerDisplays = toWrap.ToArray();
		}
	}
}
