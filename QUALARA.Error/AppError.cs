/*
 * Defines shared error values. Each is an AppError with a text message and an optional parent in
 * BaseError, so related errors group under roots such as COMMUNICATION_ERROR, ZVT_ERROR, MDB_ERROR
 * and OPI_ERROR. Callers return these static instances and compare them by reference, because the
 * class overloads neither == nor Equals. Log writes Msg through AppLog.Error and returns the same
 * instance, so return err.Log(level, name) both records and passes on the error. Subclasses prefix
 * their messages and can replace Log.
 */
using QUALARA.Log;

namespace QUALARA.Error
{
    public class AppError
    {
        /// <summary>
        /// Success marker with an empty message. Log skips only this exact instance, so any other
        /// instance is logged, even a new AppError("") with the same empty text.
        /// </summary>
        public static AppError APP_OK = new AppError("");
        public static AppError UNKNOWN_COMMAND = new AppError("Unknown Command");
        public static AppError CONFIGURATION_PARSE_ERROR = new AppError("Configuration parse error");
        public static AppError IMAGE_IS_TOO_BIG = new AppError("Image is too big");
        public static AppError IMAGE_READ_ERROR = new AppError("Image read error");


        /// <summary>
        /// Parent for the communication errors below. It must stay declared above them, because
        /// static initializers run in text order and a child built earlier would get a null
        /// BaseError.
        /// </summary>
        public static AppError COMMUNICATION_ERROR = new AppError("Communication error");
        public static AppError CONNECTION_TIMEOUT_ERROR = new AppError(COMMUNICATION_ERROR, "CONNECTION_TIMEOUT_ERROR: Connection timeout happened");
        public static AppError RECEIVE_TIMEOUT_ERROR = new AppError(COMMUNICATION_ERROR, "RECEIVE_TIMEOUT_ERROR: Receive timeout");
        public static AppError SEND_TIMEOUT_ERROR = new AppError(COMMUNICATION_ERROR, "SEND_TIMEOUT_ERROR: Send timeout");
        public static AppError HOST_DISCONNECTED_ERROR = new AppError(COMMUNICATION_ERROR, "HOST_DISCONNECTED_ERROR: Host disconnected");

        public static AppError COM_OPEN_ERROR = new AppError(COMMUNICATION_ERROR, "COM_OPEN_ERROR: Com open failed");
        public static AppError COM_CLOSED_ERROR = new AppError(COMMUNICATION_ERROR, "COM_CLOSED_ERROR: Com has been already closed");
        public static AppError COM_PERMISSIONS_ERROR = new AppError(COMMUNICATION_ERROR, "COM_OPEN: No permissions");

        public static AppError ZVT_ERROR = new AppError("ZVT error");
        public static AppError ZVT_FORMAT_ERROR = new AppError(ZVT_ERROR, "ZVT_FORMAT_ERROR: ZVT format error");
        public static AppError ZVT_PARSE_ERROR = new AppError(ZVT_ERROR, "ZVT_PARSE_ERROR: ZVT parse error");
        public static AppError ZVT_WRONG_ANSWER = new AppError(ZVT_ERROR, "ZVT_WRONG_ANSWER: ZVT wrong answer from POS");
        public static AppError ZVT_COMAND_FORMAT_ERROR = new AppError(ZVT_ERROR, "ZVT_COMAND_FORMAT_ERROR: command format error");
        public static AppError ZVT_SERVICE_IS_BUSY = new AppError(ZVT_ERROR, "ZVT_SERVICE_IS_BUSY: Busy");
        public static AppError ZVT_SERIAL_NAK = new AppError(ZVT_ERROR, "ZVT_SERIAL_NAK: Negative acknowledge");
        public static AppError ZVT_SERIAL_CRC_ERROR = new AppError(ZVT_SERIAL_CRC_ERROR, "ZVT_SERIAL_CRC_ERROR: Wrong CRC");
        public static AppError ZIP_READ_ERROR = new AppError(ZIP_READ_ERROR, "ZIP_READ_ERROR: Zip read failed");

        public static AppError MDB_ERROR = new AppError("MDB error");
        public static AppError MDB_SEND_TIMEOUT = new AppError("MDB_SEND_TIMEOUT: MDB send timeout");
        public static AppError MDB_RECEIVE_TIMEOUT = new AppError("MDB_RECEIVE_TIMEOUT: MDB receive timeout");
        public static AppError MDB_FORMAT_ERROR = new AppError(MDB_ERROR, "MDB_FORMAT_ERROR: MDB format error");
        public static AppError MDB_CRC_ERROR = new AppError(MDB_ERROR, "MDB_CRC_ERROR: MDB crc error");
        public static AppError MDB_DEVICE_NOT_FOUND = new AppError(MDB_ERROR, "MDB_DEVICE_NOT_FOUND: MDB device not found");
        public static AppError MDB_SERVICE_IS_BUSY = new AppError(MDB_ERROR, "MDB_SERVICE_IS_BUSY: Service is busy");
        public static AppError MDB_NOT_INITIALIZED = new AppError(MDB_ERROR, "MDB_NOT_INITIALIZED: Please initialize");
        public static AppError MDB_SEND_RECEIVE_ERROR = new AppError(MDB_ERROR, "MDB_SEND_RECEIVE_ERROR: send receive error");

        public static AppError MDB_SELECT_FIRST_DEACTIVATED = new AppError(MDB_ERROR, "MDB_SELECT_FIRST_DEACTIVATED: please present card");

        public static AppError OPI_ERROR = new AppError("OPI error");
        public static AppError OPI_SERVICE_IS_BUSY = new AppError(OPI_ERROR, "OPI_SERVICE_IS_BUSY: Service is Busy");
        public static AppError OPI_UNKNOWN_COMMAND = new AppError(OPI_ERROR, "OPI_UNKNOWN_COMMAND: Unknown command");
        public static AppError OPI_WRONG_COMMAND = new AppError(OPI_ERROR, "OPI_WRONG_COMMAND: Wrong command");


        /// <summary>
        /// A null baseError makes this a root error. msg is stored as given, and subclasses pass in
        /// text they have already prefixed.
        /// </summary>
        public AppError(AppError baseError, string msg)
        {
            BaseError = baseError;
            Msg = msg;
        }

        public AppError(string msg)
            : this(null, msg)
        {
        }

        /// <summary>
        /// Lets a caller test an error's category by reference without parsing Msg. For example,
        /// CONNECTION_TIMEOUT_ERROR.BaseError == COMMUNICATION_ERROR is true.
        /// </summary>
        public AppError BaseError { get; private set; }

        /// <summary>
        /// The setter is protected so subclasses such as MDBError can append to the message after
        /// the base constructor has set it.
        /// </summary>
        public string Msg { get; protected set; }

        /// <summary>
        /// Virtual so a subclass can change which success instance is skipped, as ZVTError does for
        /// ZVT_NO_ERROR. level and function are passed to AppLog.Error unchanged.
        /// </summary>
        public virtual AppError Log(int level, string function)
        {
            if (this != APP_OK)
            {

                AppLog.Error(level, function, Msg);
            }
            return this;
        }
    }
}
