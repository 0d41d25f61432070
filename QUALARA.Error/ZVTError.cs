/*
 * Maps one-byte result codes to ZVTError instances that carry the code, a message prefixed with
 * "[ZVT]: " and ZVT_ERROR as parent. Each instance adds itself to a private list as it is
 * constructed, so once the type is initialized the list holds the static instances in declaration
 * order. ResolveError scans that list for the first matching code and returns ZVT_SYSTEM_ERROR
 * when none matches. Log is overridden so that ZVT_NO_ERROR, rather than APP_OK, is the instance
 * left out of the log.
 */
using System.Collections.Generic;
using QUALARA.Log;

namespace QUALARA.Error
{
    public class ZVTError : AppError
    {
        /// <summary>
        /// Code 0x00 is the success value, and ResolveError(0x00) returns this instance. Its Msg is
        /// "[ZVT]: " rather than empty, so callers test for success by reference, not by text.
        /// </summary>
        public static ZVTError ZVT_NO_ERROR = new ZVTError(0x00, ZVT_ERROR, "");
        /// <summary>
        /// Each code in this table appears exactly once, so ResolveError's first-match search has a
        /// single candidate. A new entry that reused an existing code would never be returned
        /// unless it were declared above the older one.
        /// </summary>
        public static ZVTError ZVT_CARD_NOT_READABLE = new ZVTError(0x64, ZVT_ERROR, "card not readable");
        public static ZVTError ZVT_CARD_DATA_NOT_PRESENT = new ZVTError(0x65, ZVT_ERROR, "card-data not present");
        public static ZVTError ZVT_PROCESSING_ERROR = new ZVTError(0x66, ZVT_ERROR, "processing-error");
        public static ZVTError ZVT_FUNCTION_NOT_PERMITED_EC_MAESTRO = new ZVTError(0x67, ZVT_ERROR, "function not permitted for ec- and Maestro");
        public static ZVTError ZVT_FUNCTION_NOT_PERMITED_CREDIT_TANK = new ZVTError(0x68, ZVT_ERROR, "function not permitted for credit- and tank");
        public static ZVTError ZVT_TURN_OVER_FILE = new ZVTError(0x6A, ZVT_ERROR, "turnover-file");
        public static ZVTError ZVT_FUNCTION_DEACTIVATED = new ZVTError(0x6B, ZVT_ERROR, "ECR not logged in");
        /// <summary>
        /// Worked example: ResolveError(0x6C) returns this instance, and its Log call writes
        /// "[ZVT]: abort via timeout or abort-key".
        /// </summary>
        public static ZVTError ZVT_ABORTED = new ZVTError(0x6C, ZVT_ERROR, "abort via timeout or abort-key");
        public static ZVTError ZVT_CARD_IN_BLOCKED_LIST = new ZVTError(0x6E, ZVT_ERROR, "card in blocked-list");
        public static ZVTError ZVT_WRONG_CURRENCY = new ZVTError(0x6F, ZVT_ERROR, "wrong currency");
        public static ZVTError ZVT_CREDIT_NOT_SUFFICIENT = new ZVTError(0x71, ZVT_ERROR, "credit not sufficient");
        public static ZVTError ZVT_CHIP_ERROR = new ZVTError(0x72, ZVT_ERROR, "chip error");
        public static ZVTError ZVT_CARD_DATA_INCORRECT = new ZVTError(0x73, ZVT_ERROR, "card-data incorrect");
        public static ZVTError ZVT_BATCH_NOT_POSSSIBLE = new ZVTError(0x77, ZVT_ERROR, "end-of-day batch not possible");
        public static ZVTError ZVT_CARD_EXPIRED = new ZVTError(0x78, ZVT_ERROR, "card expired");
        public static ZVTError ZVT_CARD_NOT_YET_VALID = new ZVTError(0x79, ZVT_ERROR, "card not yet valid");
        public static ZVTError ZVT_CARD_UNKNOWN = new ZVTError(0x7A, ZVT_ERROR, "card unknown");
        public static ZVTError ZVT_FALLBACK_GIROCARD_NOT_POSSIBLE = new ZVTError(0x7B, ZVT_ERROR, "fallback to magnetic stripe for girocard not possible");
        public static ZVTError ZVT_FALLBACK_NOT_POSSIBLE = new ZVTError(0x7C, ZVT_ERROR, "fallback to magnetic stripe not possible");
        /// <summary>
        /// This value comes from a terminal result code via ResolveError. The transport errors in
        /// AppError, such as RECEIVE_TIMEOUT_ERROR, are not ZVTError instances, have
        /// COMMUNICATION_ERROR as parent, and are never returned by ResolveError.
        /// </summary>
        public static ZVTError ZVT_COMMUNICATION_ERROR = new ZVTError(0x7D, ZVT_ERROR, "communication error");
        public static ZVTError ZVT_FUNCTION_NOT_POSSIBLE = new ZVTError(0x83, ZVT_ERROR, "function not possible");
        public static ZVTError ZVT_KEY_MISSING = new ZVTError(0x85, ZVT_ERROR, "key missing");
        /// <summary>
        /// Shares its message with ZVT_PINPAD_DEFECTIVE2 (0xED), so only ErrorCode or the instance
        /// reference tells the two apart.
        /// </summary>
        public static ZVTError ZVT_PINPAD_DEFECTIVE = new ZVTError(0x89, ZVT_ERROR, "PIN-pad defective");
        public static ZVTError ZVT_PROTOCOL_ERROR = new ZVTError(0x9A, ZVT_ERROR, "ZVT protocol error");
        public static ZVTError ZVT_DIAL_UP_ERROR = new ZVTError(0x9B, ZVT_ERROR, "error from dial-up");
        public static ZVTError ZVT_PLEASE_WAIT = new ZVTError(0x9C, ZVT_ERROR, "please wait");
        public static ZVTError ZVT_RECEIVER_NOT_READY = new ZVTError(0xA0, ZVT_ERROR, "receiver not ready");
        public static ZVTError ZVT_REMOTE_STATION_NO_RESPOND = new ZVTError(0xA1, ZVT_ERROR, "remote station does not respond");
        public static ZVTError ZVT_NO_CONNECTION = new ZVTError(0xA3, ZVT_ERROR, "no connection");
        public static ZVTError ZVT_SUBMISSIN_NOT_POSSIBLE = new ZVTError(0xA4, ZVT_ERROR, "submission of Geldkarte not possible");
        public static ZVTError ZVT_FUNCTION_NOT_ALLOWED_DUE_TO_PCI_DSS = new ZVTError(0xA5, ZVT_ERROR, "function not allowed due to PCI-DSS/P2PE rules");
        public static ZVTError ZVT_MEMORY_FULL = new ZVTError(0xB1, ZVT_ERROR, "memory full");
        public static ZVTError ZVT_MERCHANT_JOURNAL_FULL = new ZVTError(0xB2, ZVT_ERROR, "merchant-journal full");
        public static ZVTError ZVT_ALREADY_REVERSED = new ZVTError(0xB4, ZVT_ERROR, "already reversed");
        public static ZVTError ZVT_REVERSAL_NOT_POSSSIBLE = new ZVTError(0xB5, ZVT_ERROR, "reversal not possible");
        public static ZVTError ZVT_PRE_AUTHORIZATION_INCORRECT = new ZVTError(0xB7, ZVT_ERROR, "pre-authorization incorrect");
        public static ZVTError ZVT_ERROR_PRE_AUTHORIZATION = new ZVTError(0xB8, ZVT_ERROR, "error pre-authorisation");
        public static ZVTError ZVT_VOLTAGE_SUPPLY_TO_LOW = new ZVTError(0xBF, ZVT_ERROR, "voltage supply to low");
        public static ZVTError ZVT_CARD_LOCKING_DEFECTIVE = new ZVTError(0xC0, ZVT_ERROR, "card locking mechanism defective");
        public static ZVTError ZVT_MERCHANT_CARD_LOCKED = new ZVTError(0xC1, ZVT_ERROR, "merchant-card locked");
        public static ZVTError ZVT_DIAGNOSIS_REQUIRED = new ZVTError(0xC2, ZVT_ERROR, "diagnosis required");
        public static ZVTError ZVT_MAXIMUM_AMOUNT_EXCEEDED = new ZVTError(0xC3, ZVT_ERROR, "maximum amount exceeded");
        public static ZVTError ZVT_CARD_PROFILE_INVALID = new ZVTError(0xC4, ZVT_ERROR, "card-profile invalid");
        public static ZVTError ZVT_PAYMENT_METHOD_NOT_SUPPORTED = new ZVTError(0xC5, ZVT_ERROR, "payment method not supported");
        public static ZVTError ZVT_CURRENCY_NOT_APPLICABLE = new ZVTError(0xC6, ZVT_ERROR, "currency not applicable");
        public static ZVTError ZVT_AMOUNT_TOO_SMALL = new ZVTError(0xC8, ZVT_ERROR, "amount too small");
        public static ZVTError ZVT_MAX_TRANSACTION_AMOUNT_TOO_SMALL = new ZVTError(0xC9, ZVT_ERROR, "max. transaction-amount too small");
        public static ZVTError ZVT_FUNCTION_ONLY_ALLOWED_IN_EUR = new ZVTError(0xCB, ZVT_ERROR, "function only allowed in EURO");
        public static ZVTError ZVT_PRINTER_NOT_READY = new ZVTError(0xCC, ZVT_ERROR, "printer not ready");
        public static ZVTError ZVT_CASHBACK_NOT_POSSIBLE = new ZVTError(0xCD, ZVT_ERROR, "cashback not possible");
        public static ZVTError ZVT_FUNCTION_NOT_PERMITTED = new ZVTError(0xD2, ZVT_ERROR, "function not permitted for service-cards/bank-customer-cards");
        public static ZVTError ZVT_CARD_INSERTED = new ZVTError(0xDC, ZVT_ERROR, "card inserted");
        public static ZVTError ZVT_ERROR_DURING_CARD_EJECT = new ZVTError(0xDD, ZVT_ERROR, "error during card-eject");
        public static ZVTError ZVT_ERROR_DURING_CARD_INSERTION = new ZVTError(0xDE, ZVT_ERROR, "error during card-insertion");
        public static ZVTError ZVT_REMOTE_MAINTENANCE_ACTIVATED = new ZVTError(0xE0, ZVT_ERROR, "remote-maintenance activated");
        public static ZVTError ZVT_CARD_READER_NO_ANSWARE = new ZVTError(0xE2, ZVT_ERROR, "card-reader does not answer");
        public static ZVTError ZVT_SHUTTER_CLOSED = new ZVTError(0xE3, ZVT_ERROR, "shutter closed");
        public static ZVTError ZVT_TERMINAL_ACTIVATION_REQUIRED = new ZVTError(0xE4, ZVT_ERROR, "terminal activation required");
        public static ZVTError ZVT_MIN_ONE_GOODS_GROUP_NOT_FOUND = new ZVTError(0xE7, ZVT_ERROR, "min. one goods-group not found");
        public static ZVTError ZVT_NO_GOODS_GROUP_TABLE_LOADED = new ZVTError(0xE8, ZVT_ERROR, "no goods-groups-table loaded");
        public static ZVTError ZVT_RESTRICTION_CODE_NOT_PERMITED = new ZVTError(0xE9, ZVT_ERROR, "restriction-code not permitted");
        public static ZVTError ZVT_CARD_CODE_NOT_PERMITED = new ZVTError(0xEA, ZVT_ERROR, "card-code not permitted");
        public static ZVTError ZVT_FUNCTION_NOT_EXECUTABLE = new ZVTError(0xEB, ZVT_ERROR, "function not executable");
        public static ZVTError ZVT_PIN_PROCESSING_NOT_POSSIBLE = new ZVTError(0xEC, ZVT_ERROR, "PIN-processing not possible");
        public static ZVTError ZVT_PINPAD_DEFECTIVE2 = new ZVTError(0xED, ZVT_ERROR, "PIN-pad defective");
        public static ZVTError ZVT_OPEN_END_OF_DAY_BATCH_PRESENT = new ZVTError(0xF0, ZVT_ERROR, "open end-of-day batch present");
        public static ZVTError ZVT_OFFLINE_ERROR = new ZVTError(0xF1, ZVT_ERROR, "ec-cash/Maestro offline error");
        public static ZVTError ZVT_OPT_ERROR = new ZVTError(0xF5, ZVT_ERROR, "OPT-error");
        public static ZVTError ZVT_OPT_DATA_NOT_AVAILABLE = new ZVTError(0xF6, ZVT_ERROR, "OPT-data not available");
        public static ZVTError ZVT_CLEARING_ERROR = new ZVTError(0xFA, ZVT_ERROR, "clearing error");
        public static ZVTError ZVT_TURNOVER_DATA_SET_DEFECTIVE = new ZVTError(0xFB, ZVT_ERROR, "turnover data-set defective");
        public static ZVTError ZVT_NECESSARY_DEVICE_NOT_PRESENT = new ZVTError(0xFC, ZVT_ERROR, "necessary device not present or defective");
        public static ZVTError ZVT_BAUDRATE_NOT_SUPPORTED = new ZVTError(0xFD, ZVT_ERROR, "baudrate not supported");
        public static ZVTError ZVT_REGISTER_UNKNOWN = new ZVTError(0xFE, ZVT_ERROR, "register unknown");
        /// <summary>
        /// Also the fallback for any code missing from the table. After ResolveError(0x70), for
        /// example, the result has ErrorCode 0xFF and the byte that was received is lost, so a
        /// caller needing it must keep it separately.
        /// </summary>
        public static ZVTError ZVT_SYSTEM_ERROR = new ZVTError(0xFF, ZVT_ERROR, "system error");

        /// <summary>
        /// Has no initializer because static initializers run in text order. One placed here would
        /// run after the instances above and replace their list with an empty one, so the
        /// constructor creates the list on first use instead. Because ResolveError reads this
        /// static field, all initializers have run before its lookup.
        /// </summary>
        private static List<ZVTError> _zvtErrorsList;

        /// <summary>
        /// The public constructor also registers instances created later. Since Find takes the
        /// first match, a later instance whose code already exists is never returned by
        /// ResolveError.
        /// </summary>
        public ZVTError(byte errorCode, AppError baseError, string msg)
            : base(baseError, "[ZVT]: " + msg)
        {
            ErrorCode = errorCode;
            if (_zvtErrorsList == null)
            {
                _zvtErrorsList = new List<ZVTError>();
            }
            _zvtErrorsList.Add(this);
        }

        /// <summary>
        /// Without this override, the base Log would compare against APP_OK, a different instance,
        /// and write a log line for ZVT_NO_ERROR. Every other instance is logged with its prefixed
        /// message. The return type is AppError, so a caller needing ErrorCode must cast.
        /// </summary>
        public override AppError Log(int level, string function)
        {
            if (this != ZVT_NO_ERROR)
            {
                AppLog.Error(level, function, Msg);
            }
            return this;
        }

        /// <summary>
        /// Linear search over the 76 static entries plus any created later; for example, 0x78
        /// yields ZVT_CARD_EXPIRED.
        /// </summary>
        public static ZVTError ResolveError(byte errorCode)
        {
            ZVTError err = _zvtErrorsList.Find(zvt => zvt.ErrorCode == errorCode);
            if (err == null)
            {
                err = ZVT_SYSTEM_ERROR;
            }
            return err;
        }

        /// <summary>
        /// Set only in the constructor, and used as the lookup key in ResolveError.
        /// </summary>
        public byte ErrorCode { get; private set; }
    }
}
