namespace IxnoNo
{
    /// <summary>
    /// A printer with its ESC/POS commands (settings.tbl_printers); without own commands (tpUseESCPOS, the default)
    /// it keeps the standard ESC/POS commands below, the column defaults of settings.tbl_printers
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
        public byte AlignLeft { get; set; } = 48;
        public byte AlignCenter { get; set; } = 49;
        public byte AlignRight { get; set; } = 50;
        public byte PrintImageNormal { get; set; } = 48;
        public byte PrintImageDoubleWidth { get; set; } = 49;
        public byte PrintImageDoubleHeight { get; set; } = 50;
        public byte PrintImageQuadruple { get; set; } = 51;
        public byte[] InitPrinterCommand { get; set; } = { 27, 64 };
        public byte[] CutPaperCommand { get; set; } = { 27, 105 };
        public byte[] LineFeedCommand { get; set; } = { 10 };
        public byte[] OpenCashDrawerCommand { get; set; } = { 27, 112, 0, 120, 120 };
        public byte[] SetCharsetCommand { get; set; } = { 27, 116 };
        public byte[] SetPrintModeCommand { get; set; } = { 27, 33 };
        public byte[] SetTextAlignCommand { get; set; } = { 27, 97 };
        public byte[] SetLineSpacingCommand { get; set; } = { 27, 51 };
        public byte[] SetDefaultLineSpacingCommand { get; set; } = { 27, 50 };
        public byte[] PrintNvImageCommand { get; set; } = { 28, 112, 1 };
        public byte[] PrintNvnImageCommandStart { get; set; }
    }
}
