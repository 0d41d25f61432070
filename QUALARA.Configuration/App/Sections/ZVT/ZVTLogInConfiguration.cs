/*
 * Holds the login parameters for ZVT: configuration, service and transaction parameter bytes, two
 * short byte-array parameters, display and receipt sizes, a maximum APDU size and two flags. The
 * constructor applies SetDefault, and Set copies another instance while giving this one its own
 * arrays.
 */
namespace QUALARA.Configuration.App.Sections.ZVT
{
    public class ZVTLogInConfiguration : IConfigurationSection
    {
        public ZVTLogInConfiguration()
        {
            SetDefault();
        }

        /// <summary>
        /// 1 byte Configuration
        /// </summary>
        public byte ConfigByte { get; set; }

        /// <summary>
        /// 1 byte Service-Byte
        /// </summary>
        public byte ServiceByte { get; set; }

        /// <summary>
        /// Transaction parameter byte
        /// </summary>
        public byte TransactionParameterByte { get; set; }
              
        /// <summary>
        /// parameter for special EMV configuration. Send byte array 0xC0, 0x00.
        /// </summary>
        public byte[] EMVConfigParam { get; set; }

        /// <summary>
        /// special receipt requirements. Send byte array 0xF1, 0x00
        /// </summary>
        public byte[] ReceiptParameter { get; set; }

        /// <summary>
        /// The defaults are 2 lines of 16 columns and a receipt width of 40. All three are single
        /// bytes, so each ranges from 0 to 255.
        /// </summary>
        public byte DisplayLines { get; set; }
        public byte DisplayColumns { get; set; }
        public byte ReceiptWidth { get; set; }

        /// <summary>
        /// maximum size of receive BMP data is 4096
        /// </summary>
        /// <remarks>
        /// default value of pc is 24 kb
        /// </remarks>
        public ushort MaxAPDU { get; set; }
             
        public bool UsePrintTextBlock { get; set; }

        public bool CashierDisplayAvailable { get; set; }

              
        /// <summary>
        /// Set falls back to the array values written here when the source array is null, so both
        /// places must change together.
        /// </summary>
        public void SetDefault()
        {
            ConfigByte = 0xDE;
            ServiceByte = 0x00;
            DisplayLines = 2;
            DisplayColumns = 16;
            ReceiptWidth = 40;
            EMVConfigParam = new byte[]    { 0xC0, 0x00 };
            ReceiptParameter = new byte[] { 0xF1, 0x00 };
            MaxAPDU = 4096;
	        TransactionParameterByte = 0;
            UsePrintTextBlock = true;
            CashierDisplayAvailable = true;
        }

        /// <summary>
        /// Scalar fields are copied directly. Passing null for copy throws on the first read.
        /// </summary>
        public void Set(ZVTLogInConfiguration copy)
        {            
            ConfigByte = copy.ConfigByte;
            ServiceByte = copy.ServiceByte;
            DisplayLines = copy.DisplayLines;
            DisplayColumns = copy.DisplayColumns;
            ReceiptWidth = copy.ReceiptWidth;

            // Each array gets a new buffer of the source length, so later changes to one
            // instance's array do not reach the other. A null source falls back to the default two
            // bytes, and an empty source stays empty.
            if (copy.EMVConfigParam != null)
            {
                EMVConfigParam = new byte[copy.EMVConfigParam.Length];
                System.Array.Copy(copy.EMVConfigParam, EMVConfigParam, EMVConfigParam.Length);
            }
            else
            {
                EMVConfigParam = new byte[] { 0xC0, 0x00 };
            }

            if (copy.ReceiptParameter != null)
            {
                ReceiptParameter = new byte[copy.ReceiptParameter.Length];
                System.Array.Copy(copy.ReceiptParameter, ReceiptParameter, ReceiptParameter.Length);
            }
            else
            {
                ReceiptParameter = new byte[] { 0xF1, 0x00 };
            }
            MaxAPDU = copy.MaxAPDU;
            TransactionParameterByte = copy.TransactionParameterByte;
            UsePrintTextBlock = copy.UsePrintTextBlock;
            CashierDisplayAvailable = copy.CashierDisplayAvailable;
        }
    }
}
