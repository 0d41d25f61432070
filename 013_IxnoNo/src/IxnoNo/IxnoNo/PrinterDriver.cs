namespace IxnoNo
{
    /// <summary>
    /// A printer with its ESC/POS commands (settings.tbl_printers)
    /// </summary>
    public class PrinterDriver
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string WinHandle { get; set; }
        public string IpAdress { get; set; }
        public int Port { get; set; }
        public int LineCharCount { get; set; }
        public int LineSpacing { get; set; }
        public bool UseStandartCommands { get; set; }
        public byte AlignLeft { get; set; }
        public byte AlignCenter { get; set; }
        public byte AlignRight { get; set; }
        public byte PrintImageNormal { get; set; }
        public byte PrintImageDoubleWidth { get; set; }
        public byte PrintImageDoubleHeight { get; set; }
        public byte PrintImageQuadruple { get; set; }
        public byte[] InitPrinterCommand { get; set; }
        public byte[] CutPaperCommand { get; set; }
        public byte[] LineFeedCommand { get; set; }
        public byte[] OpenCashDrawerCommand { get; set; }
        public byte[] SetCharsetCommand { get; set; }
        public byte[] SetPrintModeCommand { get; set; }
        public byte[] SetTextAlignCommand { get; set; }
        public byte[] SetLineSpacingCommand { get; set; }
        public byte[] SetDefaultLineSpacingCommand { get; set; }
        public byte[] PrintNvImageCommand { get; set; }
        public byte[] PrintNvnImageCommandStart { get; set; }
    }
}
