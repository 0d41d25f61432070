/*
 * Turns a raw MDB byte frame into a request or response object by offering it to a fixed chain of
 * parser types and returning the first non-null result. Every parser's static Parse gets the same
 * array, and some also get the reader level, so the outcome depends on both the bytes and the
 * configured level. The factory keeps no state between calls. Its only rule is the order of the
 * chain: the first parser that accepts the bytes wins.
 */
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;

namespace QUALARA.IO.Protocols.MDB
{
    public static class MDBResponseFactory
    {
        /// <summary>
        /// Returns the first parsed object in chain order, or null when every parser returns null,
        /// so callers must handle a null result. A parser later in the chain is reached only when
        /// all parsers before it returned null for these bytes.
        /// </summary>
        public static IMDBRequestResponse ParseCommand(byte[] command, ReaderLevelType readerLevel)
        {
            // The extension configuration readers are tried first. If their byte patterns overlap
            // with a later, more general response, the extension type wins. Reordering any step in
            // this chain changes which type is produced for such overlapping frames.
            IMDBRequestResponse result = MDBExtensionReadMDBStatemachineConfigResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExtensionReadMDBLowLevelConfigResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExtensionReadMDBAppConfigResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExpansionRequestAgeVerificationStatusResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExpansionSwitchOnOffAgeVerificationResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBJustResetResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBReaderConfigDataResponse.Parse(command);

            if (result != null)
                return result;

            // This parser also receives readerLevel, so whether and how it matches can depend on
            // the reader level as well as on the bytes.
            result = MDBExpansionRequestIdResponse.Parse(command, readerLevel);

            if (result != null)
                return result;

            result = MDBBeginSessionRequest.Parse(command, readerLevel);

            if (result != null)
                return result;

            result = MDBDisplayDataRequest.Parse(command);

            if (result != null)
                return result;

            result = MDBVendingApprovedResponse.Parse(command, readerLevel);

            if (result != null)
                return result;

            result = MDBSessionCancelRequest.Parse(command);

            if (result != null)
                return result;

            result = MDBVendingDeniedResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBEndSessionResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBCancelledResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBMalfunctionErrorResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBCommandOutOfSequenseResponse.Parse(command, readerLevel);

            if (result != null)
                return result;

            result = MDBRevalueApprovedResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBRevalueDeniedResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBFtlRequestToReceiveRequest.Parse(command);

            if (result != null)
                return result;

            result = MDBFtlRequestToSendRequest.Parse(command);

            if (result != null)
                return result;

            result = MDBFtlRetryDenyRequest.Parse(command);

            if (result != null)
                return result;

            result = MDBFtlOkToSendResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBFtlSendBlockResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBDiagnosticResponse.Parse(command);

            if (result != null)
                return result;

            // Handle CVEND commands
            result = MDBExtensionDetectCardResponse.Parse(command);

            // The CVEND card parsers come last, so they see a frame only after every parser above
            // has returned null for it.
            if (result != null)
                return result;

            result = MDBExtensionResetCardResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExtensionCardPowerOffResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExtensionEjectCardResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBExtensionSendAPDUResponse.Parse(command);

            if (result != null)
                return result;

            // No parser accepted the frame, so the method returns null rather than throwing.
            return null;
        }
    }
}
