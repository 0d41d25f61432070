namespace QUALARA.IO.Protocols.ZVT.Commands
{
    public enum ReconciliationType
    {
        NORMAL = 0,
        FORCED = 1,
        AUTO = 2,
        CLEARING_ONLY = 3,
        // Kassenschnitt der Kreditkarten (Aufrufer: Tagesabschluss der Kasse) = normaler Kassenschnitt
        Creditcard = NORMAL
    }
}
