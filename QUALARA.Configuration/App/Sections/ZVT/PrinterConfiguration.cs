namespace QUALARA.Configuration.App.Sections.ZVT
{
    /// <summary>
    /// There is no constructor calling SetDefault. A fresh instance holds 0 px and None until
    /// SetDefault runs, as ZVTConfiguration's constructor does.
    /// </summary>
    public class PrinterConfiguration : IConfigurationSection
    {
        /// <summary>
        /// Printing width in pixels of thermal paper.
        /// Currently only PrintBitmap supports this value (for further options see OPI-Protocol ver. 3.46 & 3.50)
        /// </summary>
        /// <remarks>
        /// PrintBitmap should not be wider then 576px
        /// </remarks>
        public ushort PrinterWidthPx { get; set; }

        public enum CutterModeType
        {
            /// <summary>
            /// Being first, None is the enum's default value.
            /// </summary>
            None,
            /// <summary>
            /// partial cutter
            /// </summary>
            PartialCut,
            /// <summary>
            /// full cutter
            /// </summary>
            FullCut
        }

        public CutterModeType CutterMode { get; set; }

        public void SetDefault()
        {
            // 192 px is well below the 576 px maximum noted above.
            PrinterWidthPx = 192;
            CutterMode = CutterModeType.PartialCut;
        }

        public void Set(PrinterConfiguration copy)
        {
            PrinterWidthPx = copy.PrinterWidthPx;
            CutterMode = copy.CutterMode;
        }
    }
}
