/*
 * Decodes diagnostic replies from a cashless device: frames whose first byte is 0xff and whose
 * second byte is 0xa0 or 0xa1. Parse screens the first two bytes and hands matching frames to the
 * private constructor. The constructor reads the third byte as a subcommand and fills ErrorCode,
 * plus the currency, amount, transaction count and trace number for reconciliation reports,
 * writing each field into a readable trace. Any field that a frame is too short to hold keeps its
 * default of zero. The age verification response classes derive from this type and override
 * GetTrace and GetTag with their own trace.
 */
using System;
using System.Linq;
using System.Text;
using QUALARA.IO.Protocols.MDB.Commands.CVEND;

namespace QUALARA.IO.Protocols.MDB.Commands.RequestResponse
{
    public class MDBDiagnosticResponse : IMDBRequestResponse
    {

        #region properties

        #region private

        /// <summary>
        /// Built only by the private constructor; the public parameterless constructor leaves it
        /// unset.
        /// </summary>
        private StringBuilder _trace;

        #endregion
        #endregion

        #region static methods

        /// <summary>
        /// Returns null for any other tag or second byte. The frame must hold at least two bytes,
        /// since both are read before any length check.
        /// </summary>
        public static MDBDiagnosticResponse Parse(byte[] response)
        {
            if (response[0] == MDBDiagnosticResponse.Tag)
            {
                if (response[1] == 0xa0 || response[1] == 0xa1)
                {
                    return new MDBDiagnosticResponse(response);
                }
            }
            return null;
        }
        #endregion

        #region constructor

        /// <summary>
        /// The subclass constructors chain to this one implicitly; it sets no field.
        /// </summary>
        public MDBDiagnosticResponse()
        {
        }
        #endregion // constructors

        #region methods

        /// <summary>
        /// Virtual so that the derived responses can report their own trace and tag through a
        /// base-typed reference.
        /// </summary>
        public virtual string GetTrace()
        {
            return _trace.ToString();
        }

        public virtual byte GetTag()
        {
            return MDBDiagnosticResponse.Tag;
        }

        #endregion

        #region properties

        #region public

        /// <summary>
        /// The protected setter lets subclasses assign it. The value is read big-endian from the
        /// frame, at an offset that depends on the subcommand.
        /// </summary>
        public UInt16 ErrorCode { get; protected set; }
        public UInt16 CurrencyCode { get; private set; }
        /// <summary>
        /// Decimal value decoded from 16 BCD digits.
        /// </summary>
        public UInt64 ReconciliationAmount { get; private set; }
        public UInt16 NumOfTransactions { get; private set; }
        /// <summary>
        /// Decimal value decoded from six BCD digits; it is read only from frames of 32 bytes or
        /// more.
        /// </summary>
        public UInt64 TraceNumber { get; private set; }

        
       
        #endregion

        #endregion

        #region private

        private  MDBDiagnosticResponse(byte[] response)
        {
            _trace = new StringBuilder();

            _trace.Append(GetTag().ToString("X2")).Append(" Diagnostic Response\n");
            // The second byte selects the group. The subcommand tests below are separate ifs, each
            // guarded by its own minimum length, so a frame too short for its subcommand leaves
            // only the group code in the trace.
            switch (response[1])
            {
                case 0xa0:
                    // Written without a line break, so the subcommand text that follows joins it,
                    // e.g. "A000: Reconciliation".
                    _trace.Append("A0");
                    // Reconciliation (0x00) and last reconciliation (0x03) share one layout that
                    // needs 27 bytes: 12 info bytes from offset 3, error code at 15–16, currency
                    // at 17–18 and the amount as 8 BCD bytes at 19–26.
                    if (response.Length >= 27 && (response[2] == 0x00 || response[2] == 0x03))
                    {
                        if (response[2] == 0x00)
                        {
                            _trace.Append("00: ").Append("Reconciliation\n");
                        }
                        else
                        {
                            _trace.Append("03: ").Append("Last Reconciliation\n");
                        }

                        byte[] vmcInfo = new byte[12];
                        Array.Copy(response, 3, vmcInfo, 0, vmcInfo.Length);
                        _trace.Append("VMC Info: ").Append(Configuration.Util.ConvertToHexString(vmcInfo)).Append("\n");
                        ErrorCode = (UInt16) ((response[15] << 8) | response[16]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                        CurrencyCode = (UInt16) ((response[17] << 8) | response[18]);
                        _trace.Append("Currency Code: ").Append(CurrencyCode.ToString("X4")).Append("\n");
                        ReconciliationAmount = 0;
                        // Each byte holds two decimal digits, high nibble first, so six zero bytes
                        // followed by 12 34 give 1234.
                        for(int i = 0; i < 8; i++)
                        {
                            ReconciliationAmount = ReconciliationAmount * 10;
                            ReconciliationAmount += (UInt64) (response[19 + i]>> 4);
                            ReconciliationAmount = ReconciliationAmount * 10;
                            ReconciliationAmount += (UInt64) (response[19 + i] & 0x0F);
                        }
                        // X16 shows the decoded decimal number in hex, not the raw BCD bytes; the
                        // decimal form follows in brackets.
                        _trace.Append("Reconciliation Amount: ").Append(ReconciliationAmount.ToString("X16")).Append(" (").Append(ReconciliationAmount.ToString()).Append(")\n");
     
                        // The transaction count is optional and is read big-endian from bytes
                        // 27–28 when the frame reaches 29 bytes.
                        if (response.Length >= 29)
                        {
                            NumOfTransactions = (UInt16) ((response[27] << 8) | response[28]);
                            _trace.Append("Number Of Transactions: ").Append(NumOfTransactions.ToString("X4")).Append(" (").Append(NumOfTransactions.ToString()).Append(")\n");
                        }
                        if (response.Length >= 32)
                        {

                            TraceNumber = 0;
                            // Three BCD bytes at 29–31 give six digits, e.g. 00 01 23 gives 123.
                            for (int i = 0; i < 3; i++)
                            {
                                TraceNumber *= 10;
                                TraceNumber += (UInt64) (response[29 + i] >> 4);
                                TraceNumber *= 10;
                                TraceNumber += (UInt64) (response[29 + i] & 0x0F);
                            }
                            _trace.Append("Trace Number: ").Append(TraceNumber.ToString("X6")).Append(" (").Append(TraceNumber.ToString()).Append(")\n");
                        }
                    }

                    // The diagnosis subcommand 0x01 needs 6 bytes: the type at index 3 and the
                    // error code at 4–5.
                    if (response.Length >= 6 && response[2] == 0x01)
                    {
                        _trace.Append("01: ").Append("Diagnosis\n");
                        DiagnosisType _diagnosisType;
                        // Parses the decimal text of the byte. The type line is added only when
                        // parsing succeeds, while the error code is read either way.
                        if (DiagnosisType.TryParse(response[3].ToString(), out _diagnosisType))
                        {
                            _trace.Append("Diagnosis Type: ").Append(((byte) _diagnosisType).ToString("X2")).Append("(" + Enum.GetName(typeof (DiagnosisType), _diagnosisType) + ")\n");
                        }
                        ErrorCode = (UInt16) ((response[4] << 8) | response[5]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    // The TMS call subcommand needs 5 bytes; any bytes after the error code are
                    // read as UTF-8 text.
                    if (response.Length >= 5 && response[2] == 0x02)
                    {
                        _trace.Append("02: ").Append("TMS Call\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                        if (response.Length > 5)
                        {
                            String versions = Encoding.UTF8.GetString(response, 5, response.Length - 5);
                            _trace.Append("Versions: ").Append(versions).Append("\n");
                        }
                    }
                    break;
                case 0xa1:
                    _trace.Append("A1");
                    // Each 0xa1 subcommand carries only a big-endian error code at bytes 3–4 and
                    // needs 5 bytes. Subcommand codes not listed add nothing beyond "A1".
                    if (response.Length >= 5 && response[2] == 0x01)
                    {
                        _trace.Append("01: ").Append("Configure IP-Address\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x02)
                    {
                        _trace.Append("02: ").Append("Set TID\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x03)
                    {
                        _trace.Append("03: ").Append("Configure Customer Language\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x40)
                    {
                        _trace.Append("40: ").Append("Print System Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x41)
                    {
                        _trace.Append("41: ").Append("Factory Reset\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x42)
                    {
                        _trace.Append("42: ").Append("Set Power Manager Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x44)
                    {
                        _trace.Append("44: ").Append("Set MDB Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x45)
                    {
                        _trace.Append("45: ").Append("Configure IP-Address\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x47)
                    {
                        _trace.Append("47: ").Append("Change Cellular Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x48)
                    {
                        _trace.Append("48: ").Append("Rebbot\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x49)
                    {
                        _trace.Append("49: ").Append("Set Host Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x4b)
                    {
                        _trace.Append("4B: ").Append("Display System Config\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    if (response.Length >= 5 && response[2] == 0x4c)
                    {
                        _trace.Append("4C: ").Append("Enable External Reader\n");
                        ErrorCode = (UInt16) ((response[3] << 8) | response[4]);
                        _trace.Append("Error Code: ").Append(ErrorCode.ToString("X4")).Append("\n");
                    }
                    
                    break;
            }

            
        }
        /// <summary>
        /// Same value as the tag of the derived age verification responses, which are told apart by
        /// their second byte and exact length.
        /// </summary>
        private static readonly byte Tag = 0xff;
        #endregion // private methods

    }
}
