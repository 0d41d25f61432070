namespace QUALARA.Log
{
    /// <summary>
    /// Log-Einträge des OPI-Protokolls; der Wert ist der Log-Level, den AppLog mit LogConfig.LogLevel vergleicht.
    /// </summary>
    public static class LogEntriesEnums
    {
        public const int AppStart = 0;
        public const int RequestFiscal = 3;
    }
}
