namespace QUALARA.Configuration.App.Sections.MDB
{
    /// <summary>
    /// Vend mode
    /// </summary>
    public enum VendModeType : int
    {
        /// <summary>
        /// standard mode, credit selection selection
        /// </summary>
        CreditFirst = 0x00,
        /// <summary>
        /// mode for sales stations, selection credit
        /// </summary>
        SelectionFirst,
        /// <summary>
        /// PreSelect
        /// </summary>
        PreSelection,
        /// <summary>
        /// extended mode: product and amount are selected while the reader is enabled
        /// </summary>
        Extended,
        /// <summary>
        /// reader always idle (MDB option "always idle")
        /// </summary>
        AlwaysIdle
    }
}
