/*
 * Maps result strings to OPIError instances. Each instance adds itself to a private list when
 * constructed, and ResolveError looks a string up in that list, falling back to OPI_FAILURE. Every
 * static instance has OPI_ERROR as its parent and a message prefixed with "[OPI]: ".
 */
using System.Collections.Generic;

namespace QUALARA.Error
{
    public class OPIError : AppError
    {
        public static OPIError OPI_NO_ERROR = new OPIError("Success", OPI_ERROR, "");
        public static OPIError OPI_FAILURE = new OPIError("Failure", OPI_ERROR, "Failure");
        public static OPIError OPI_DEVICE_UNAVAILABLE = new OPIError("DeviceUnavailable", OPI_ERROR, "Device unavailable");
        public static OPIError OPI_BUSY = new OPIError("Busy", OPI_ERROR, "Busy");
        public static OPIError OPI_ABORTED = new OPIError("Aborted", OPI_ERROR, "Aborted");
        public static OPIError OPI_NOT_LOGGED_IN = new OPIError("Logout", OPI_ERROR, "Not logged in");
        public static OPIError OPI_TIMED_OUT = new OPIError("TimedOut", OPI_ERROR, "TimedOut");
        public static OPIError OPI_COMMUNICATION_ERROR = new OPIError("CommunicationError", OPI_ERROR, "Communication error");
        public static OPIError OPI_FORMAT_ERROR = new OPIError("FormatError", OPI_ERROR, "Format error");
        public static OPIError OPI_PARSING_ERROR = new OPIError("ParsingError", OPI_ERROR, "Parsing error");
        public static OPIError OPI_VALIDATION_ERROR = new OPIError("ValidationError", OPI_ERROR, "Validation error");
        public static OPIError OPI_MISSING_MANDATORY_DATA = new OPIError("MissingMandatoryData", OPI_ERROR, "Missing mandatory data");

        /// <summary>
        /// Has no initializer because static initializers run in text order. One placed here would
        /// run after the instances above and replace their filled list with an empty one, so the
        /// constructor creates the list on first use instead.
        /// </summary>
        private static List<OPIError> _opiErrorsList;

        public OPIError(string overallResult, AppError baseError, string msg)
            : base(baseError, "[OPI]: " + msg)
        {
            OverallResult = overallResult;
            if (_opiErrorsList == null)
            {
                _opiErrorsList = new List<OPIError>();
            }
            _opiErrorsList.Add(this);
        }

        public static OPIError ResolveError(string overallResult)
        {
            // The string match is ordinal and case-sensitive. "Logout" gives OPI_NOT_LOGGED_IN,
            // while "logout", null or any unlisted string returns OPI_FAILURE.
            OPIError err = _opiErrorsList.Find(opi => opi.OverallResult == overallResult);
            if (err == null)
            {
                return OPI_FAILURE;
            }

            return err;
        }

        public string OverallResult { get; private set; }
    }
}
