namespace QUALARA.Log
{
    /// <summary>
    /// Log-Kategorien der Verbindungs- und Krypto-Klassen; der Wert ist der Log-Level, den AppLog mit LogConfig.LogLevel vergleicht.
    /// </summary>
    public static class LogCategory
    {
        public const int General = 1;
        public const int Security = 1;
        public const int Connection = 2;
        public const int Certificate = 2;
        public const int IO = 3;
        public const int Transfer = 3;
    }
}
