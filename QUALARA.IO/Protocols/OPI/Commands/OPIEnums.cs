namespace QUALARA.IO.Protocols.OPI.Commands
{
    public enum DiagnosisType
    {
        NetDiagnosis = 1,
        ExtDiagnosis = 2,
        ConfigDiagnosis = 3,
        EMVDiagnosis = 4
    }

    //
    // Summary:
    //     This enumeration defines the input target devices.
    public enum InDeviceTarget
    {
        //
        // Summary:
        //     Cashier keyboard.
        CashierKeyboard = 0
    }

    public enum InputCommand
    {
        //
        // Summary:
        //     String of exactly n digits followed by the terminator.
        GetDecimals = 0,
        //
        // Summary:
        //     String of 1 to n characters followed by the terminator (for input of limited set
        //     of characters).
        GetChar = 1,
        //
        // Summary:
        //     String of exactly 1 digit followed by the terminator.
        GetMenu = 2,
        //
        // Summary:
        //     String of exactly 12 digits followed by the terminator.
        GetAmount = 3,
        //
        // Summary:
        //     String of exactly 1 character followed by the terminator. The character is an
        //     implicit confirmation, terminator is implied.
        GetConfirmation = 4,
        //
        // Summary:
        //     String of exactly 1 character followed by the terminator. The terminator is mandatory
        //     along with a value that triggers an exit from other modes (if any). Displayed
        //     value is not needed.
        GetAnyKey = 5,
        //
        // Summary:
        //     String of exactly 16 or 32 hex digits (encrypted PIN) without the terminator.
        ProcessPIN = 6,
        //
        // Summary:
        //     String of exactly 16 or 32 hex digits (encrypted PIN) without the terminator.
        CheckPIN = 7, 
        //
        // Summary:
        //     String of exactly 1 digit representing the number of card attempts (value 0-9 means 0-9 attempts).
        RequestCard = 8,
        //
        // Summary:
        //     String of exactly 2 hex digits representing the protocol (manual card entry is
        //     FF).
        ReadCard = 9,
        //
        // Summary:
        //     String of exactly 1 digit followed by the terminator.
        TransferData = 10,
        //
        // Summary:
        //     String of exactly 2 hex digits representing the parallel protocol type.
        RequestTypeCard = 11,
        //
        // Summary:
        //     String of varying hex length followed by the terminator.
        ValidateMAC = 12,
        //
        // Summary:
        //     String of varying hex length without the terminator.
        CalculateMAC = 13,
        //
        // Summary:
        //     String of exactly 2 hex digits representing the number of replacable DUKPT-keys.
        UpdateKeys = 14,
        //
        // Summary:
        //     String of 1 to n digits followed by the terminator.
        GetNumber = 15
    }

    public enum OutDeviceTarget
    {
        //
        // Summary:
        //     Cashier display.
        CashierDisplay = 0,
        //
        // Summary:
        //     Customer display.
        CustomerDisplay = 1,
        //
        // Summary:
        //     Printer.
        Printer = 2,
        [System.Xml.Serialization.XmlIgnore]
        Cashier = CashierDisplay
    }

    /// <summary>
    /// A 32bit unsigned integer is sent to the POI terminal indicating the overall result of the command execution.
    /// </summary>
    public enum OverallResult
    {
        Success,
        Failure,
        DeviceUnavailable,
        Busy,
        Aborted,
        Logout,
        TimedOut,
        CommunicationError,
        FormatError,
        ParsingError,
        ValidationError,
        MissingMandatoryData
    }

    /// <summary>
    /// OPI request types
    /// </summary>
    public enum RequestType
    {
        Diagnosis = 0,
        ExtendedDiagnosis = 1,
        ConfigDiagnosis = 2,
        EMVDiagnosis = 3,
        InfoBeleg = 4,
        SendOfflineTransactions = 5,
        Reconciliation = 6,
        ReconciliationWithClosure = 7,
        GlobalReconciliation = 8,
        GlobalReconciliationWithClosure = 9,
        Login = 10,
        Logoff = 11,
        Initialisation = 12,
        Administration = 13,
        RepeatLastMessage = 14,
        TicketReprint = 15,
        AbortRequest = 16,
        Output = 17,
        Input = 18,
        Event = 19, 
        CardPayment = 20,
        PaymentReversal = 21,
        PaymentRefund = 22,
        CardPreAuthorisation = 23,
        CardFinancialAdvice = 24
    }
}
