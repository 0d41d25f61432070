using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;

namespace QUALARA.IO.Protocols.MDB
{
    public static class MDBResponseFactory
    {
        public static IMDBRequestResponse ParseCommand(byte[] command, ReaderLevelType readerLevel)
        {
            IMDBRequestResponse result = null;

            MDBExtensionReadMDBStatemachineConfigResponse configResponse = MDBExtensionReadMDBStatemachineConfigResponse.Parse(command);
            result = configResponse;

            if (configResponse != null)
                return result;

            MDBExtensionReadMDBLowLevelConfigResponse mdbLowLevelConfigResponse = MDBExtensionReadMDBLowLevelConfigResponse.Parse(command);
            result = mdbLowLevelConfigResponse;

            if (mdbLowLevelConfigResponse != null)
                return result;

            MDBExtensionReadMDBAppConfigResponse mdbAppResponse = MDBExtensionReadMDBAppConfigResponse.Parse(command);
            result = mdbAppResponse;

            if (mdbAppResponse != null)
                return result;

            MDBExpansionRequestAgeVerificationStatusResponse ageResponse = MDBExpansionRequestAgeVerificationStatusResponse.Parse(command);
            result = ageResponse;

            if (ageResponse != null)
                return result;

            MDBExpansionSwitchOnOffAgeVerificationResponse verSwitchResponse = MDBExpansionSwitchOnOffAgeVerificationResponse.Parse(command);
            result = verSwitchResponse;

            if (verSwitchResponse != null)
                return result;

            result = MDBJustResetResponse.Parse(command);

            if (result != null)
                return result;

            result = MDBReaderConfigDataResponse.Parse(command);

            if (result != null)
                return result;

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

            MDBEndSessionResponse endSessionResponse = MDBEndSessionResponse.Parse(command);
            result = endSessionResponse;

            if (endSessionResponse != null)
                return result;

            MDBCancelledResponse cancelledResponse = MDBCancelledResponse.Parse(command);
            result = cancelledResponse;

            if (cancelledResponse != null)
                return result;

            MDBMalfunctionErrorResponse malfunctionResponse = MDBMalfunctionErrorResponse.Parse(command);
            result = malfunctionResponse;

            if (malfunctionResponse != null)
                return result;

            MDBCommandOutOfSequenseResponse outOfSeqResponse = MDBCommandOutOfSequenseResponse.Parse(command, readerLevel);
            result = outOfSeqResponse;

            if (outOfSeqResponse != null)
                return result;

            MDBRevalueApprovedResponse revalueApprovedResponse = MDBRevalueApprovedResponse.Parse(command);
            result = revalueApprovedResponse;

            if (revalueApprovedResponse != null)
                return result;

            MDBRevalueDeniedResponse revalueDeniedResponse = MDBRevalueDeniedResponse.Parse(command);
            result = revalueDeniedResponse;

            if (revalueDeniedResponse != null)
                return result;

            MDBFtlRequestToReceiveRequest requestToReceive = MDBFtlRequestToReceiveRequest.Parse(command);
            result = requestToReceive;

            if (requestToReceive != null)
                return result;

            MDBFtlRequestToSendRequest requestToSend = MDBFtlRequestToSendRequest.Parse(command);
            result = requestToSend;

            if (requestToSend != null)
                return result;

            MDBFtlRetryDenyRequest retryDenyRequest = MDBFtlRetryDenyRequest.Parse(command);
            result = retryDenyRequest;

            if (retryDenyRequest != null)
                return result;

            MDBFtlOkToSendResponse okToSendResponse = MDBFtlOkToSendResponse.Parse(command);
            result = okToSendResponse;

            if (okToSendResponse != null)
                return result;

            MDBFtlSendBlockResponse sendBlockResponse = MDBFtlSendBlockResponse.Parse(command);
            result = sendBlockResponse;

            if (sendBlockResponse != null)
                return result;

            MDBDiagnosticResponse diagnosticResponse = MDBDiagnosticResponse.Parse(command);
            result = diagnosticResponse;

            if (diagnosticResponse != null)
                return result;

            // Handle CVEND commands
            MDBExtensionDetectCardResponse detectCardResponse = MDBExtensionDetectCardResponse.Parse(command);
            result = detectCardResponse;

            if (detectCardResponse != null)
                return result;

            MDBExtensionResetCardResponse resetCardResponse = MDBExtensionResetCardResponse.Parse(command);
            result = resetCardResponse;

            if (resetCardResponse != null)
                return result;

            MDBExtensionCardPowerOffResponse powerOffResponse = MDBExtensionCardPowerOffResponse.Parse(command);
            result = powerOffResponse;

            if (powerOffResponse != null)
                return result;

            MDBExtensionEjectCardResponse ejectCardResponse = MDBExtensionEjectCardResponse.Parse(command);
            result = ejectCardResponse;

            if (ejectCardResponse != null)
                return result;

            MDBExtensionSendAPDUResponse apduResponse = MDBExtensionSendAPDUResponse.Parse(command);
            result = apduResponse;

            if (apduResponse != null)
                return result;

            return null;
        }
    }
}
