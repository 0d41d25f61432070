/*
 * Holds the application-level MDB terminal settings as plain properties. The constructor fills
 * them with fixed defaults through SetDefault. Set copies every property from another instance
 * into this one, so an existing object takes over loaded or edited values and its reference does
 * not change. GetSupportedEncodings builds a fresh list of encoding names on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUALARA.Configuration.App.Sections.MDB
{
    public class MDBApplicationConfiguration : IConfigurationSection
    {
        /// <summary>
        /// Runs SetDefault so a new instance starts with defined values; without it the string
        /// properties such as Encoding would start as null.
        /// </summary>
        public MDBApplicationConfiguration()
        {
            SetDefault();
        }


        public void SetDefault()
        {
            EnableMode = EnableMode.FULLY_AUTOMATIC;
            PrintMode = 0;
            PrinterWidth = 30;
            DummyCredit = 0;
            Encoding = "ISO-8859-1";
            DisplayEncoding = "AUTOMATIC";
            CardRequestBeep = true;
            DisplayRequests = true;
            ConfirmationBeep = true;
            SendSalesItemDataInBmp60 = false;
            DetectAndAuthorizeMode = DetectAndAuthorizeMode.AUTOMATIC;
            MsamActivationMode = MsamActivationMode.ACTIVATION_ON_DEMAND;
            VendRequestTimeout = 30;
            AlwaysBookAfterDetectAndAuthorize = false;
            SeparateSelectMode = SeparateSelectMode.AUTOMATIC;
            SendTerminalIdInsteadOfDeviceId = false;
            SendVmcInfoInBmp60 = false;
        }

        /// <summary>
        /// Assigns all 17 properties from copy in a different order from SetDefault but over the
        /// same set. A property added to the class has to be added to both methods, or it will not
        /// survive copying. copy must not be null.
        /// </summary>
        public void Set(MDBApplicationConfiguration copy)
        {
            EnableMode = copy.EnableMode;
            PrintMode = copy.PrintMode;
            PrinterWidth = copy.PrinterWidth;
            DummyCredit = copy.DummyCredit;
            CardRequestBeep = copy.CardRequestBeep;
            DisplayRequests = copy.DisplayRequests;
            ConfirmationBeep = copy.ConfirmationBeep;
            SendSalesItemDataInBmp60 = copy.SendSalesItemDataInBmp60;
            Encoding = copy.Encoding;
            DisplayEncoding = copy.DisplayEncoding;
            DetectAndAuthorizeMode = copy.DetectAndAuthorizeMode;
            MsamActivationMode = copy.MsamActivationMode;
            VendRequestTimeout = copy.VendRequestTimeout;
            AlwaysBookAfterDetectAndAuthorize = copy.AlwaysBookAfterDetectAndAuthorize;
            SeparateSelectMode = copy.SeparateSelectMode;
            SendTerminalIdInsteadOfDeviceId = copy.SendTerminalIdInsteadOfDeviceId;
            SendVmcInfoInBmp60 = copy.SendVmcInfoInBmp60;
        }


        public EnableMode EnableMode { get; set; }

        public byte PrintMode { get; set; }

        public byte PrinterWidth { get; set; }

        public int DummyCredit { get; set; }

        public string Encoding { get; set; }

        public string DisplayEncoding { get; set; }

        public bool CardRequestBeep { get; set; }

        public bool DisplayRequests { get; set; }

        public bool ConfirmationBeep { get; set; }

        public bool SendSalesItemDataInBmp60 { get; set; }

        public DetectAndAuthorizeMode DetectAndAuthorizeMode { get; set; }

        public MsamActivationMode MsamActivationMode { get; set; }

        public ushort VendRequestTimeout { get; set; }

        public bool AlwaysBookAfterDetectAndAuthorize { get; set; }

        public SeparateSelectMode SeparateSelectMode { get; set; }

        public bool SendTerminalIdInsteadOfDeviceId { get; set; }

        public bool SendVmcInfoInBmp60 { get; set; }


        /// <summary>
        /// Returns a new list on every call, so a caller may change it without affecting later
        /// calls. Neither Set nor the property setters consult it.
        /// </summary>
        public List<string> GetSupportedEncodings()
        {
            List<String> suppEncodings = new List<string>();
            suppEncodings.Add("ISO-8859-1");
            suppEncodings.Add("ISO-8859-2");
            suppEncodings.Add("ISO-8859-16");
            suppEncodings.Add("Windows-1252");
            suppEncodings.Add("HD44780");
            suppEncodings.Add("UTF-8");
            suppEncodings.Add("CP437");
            return suppEncodings;
        }

    }
}
