using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUALARA.IO.Protocols.ZVT.Commands;
using QUALARA.IO.Protocols.ZVT.Commands.CVEND;
using QUALARA.Error;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.ZVT;

namespace QUALARA.IO.Protocols.ZVT
{
    /// <summary>
    /// Service providing all ZVT functionality
    /// </summary>
    public class ZVTService
    {
        /// <summary>
        /// Interface of send and receive logic
        /// </summary>
        private IZVTProtocol _iZVTProtocol;
        /// <summary>
        /// ZVT configuration
        /// </summary>
        private ZVTConfiguration _zvtConfiguration;
        /// <summary>
        /// Thread for current command execution
        /// </summary>
        private Task<AppError> _comandTask;
        /// <summary>
        /// Express mode for integrations with Printers according to ZVT standard
        /// </summary>
        private bool _isTransparentMode;
        /// <summary>
        /// This event is fired during command execution. Should be handled to view secondary data from the PT device (logs or processing data).
        /// </summary>
        public event Action<string> DisplayEvent;
        /// <summary>
        /// This event is fired during command execution. Should be handled to view print data in the UI.
        /// </summary>
        public event Action<string> PrintEvent;
        /// <summary>
        /// This event is fired during command execution. Should be handled to view Opened preauthorisation. First parameter is list of preauthorisations numbers.
        /// </summary>
        public event Action<List<int>> DisplayOpenedPreAuthEvent;
        /// <summary>
        /// This event is fired during command execution. The handler of event should return the amount of partial approval or empty string ("") if transaction is completed.
        /// If no event is handled, transaction is completed.
        /// Required value: String representation of the decimal amount value, or empty string
        /// </summary>
        public event Func<string> PartialApprovalEvent;
        /// <summary>
        /// This event is fired during command execution. The handler of event should return true if payment confirmation should be sent, false if not.
        /// If no event is handled, payment confirmation is sent.
        /// </summary>
        public event Func<bool> PaymentConfirmationEvent;
        /// <summary>
        /// This event is fired during new payment transaction execution. The handler of event should return top ID (2 bytes).
        /// If no event is handled, top id is not set.
        /// </summary>
        public event Func<List<ApplicationData>, byte[]> SelectAppEvent;
        /// <summary>
        /// This event is fired during the processing of a WriteFileCommand to indicate progress. Should be handled to trigger a progress bar event with the current progress percentage value.
        /// </summary>
        public event Action<int> ProgressBarEvent;
        /// <summary>
        /// This event is fired during the processing of a ReadFileCommand to send the read file blocks to the PT device. Should be handled to process the respective received blocks accordingly.
        /// First parameter: Number of the filr block that is sent ( is equal to [.45.29]), where 1 = first block)
        /// Second parameter: Address of this file block that is sent (in [.45.30]
        /// Third parameter: Data of the block that is sent (in [.45.28]
        /// </summary>
        public event Action<byte, uint, byte[]> ReadFileDataBlockEvent;
        /// <summary>
        /// This event is fired during command execution. Should be handled to initiate the initial phase to open a telephone dial-up mode
        /// First parameter: The ID of the PT terminal to connect to (must be unique in the system).
        /// </summary>
        public event Func<byte, AppError> AsDialUpEvent;
        /// <summary>
        /// This event is fired during command execution. Should be handled to close the telephone dial-up mode.
        /// </summary>
        public event Action AsHangUpEvent;
        /// <summary>
        /// Transmits the data coded by the dial-up mode to the PT terminal
        /// First parameter: Data to be sent
        /// </summary>
        public event Func<byte[], AppError> AsTransmitEvent;
        /// <summary>
        /// Receive the data coded by the dial-up mode from the PT terminal
        /// First parameter: Time-out within listening for data
        /// </summary>
        public event Func<int, byte[]> AsReceiveEvent;

        /// <summary>
        /// Last received command from terminal
        /// </summary>
        public IZVTCommand LastReceivedCommand { get; private set; }

        /// <summary>
        /// Last received status info command from terminal
        /// </summary>
        public IZVTCommand LastStatusInfoCommand { get; private set; }

        /// <summary>
        /// Active command, which is executed
        /// </summary>
        public IZVTCommand ActiveCommand { get; private set; }

        /// <summary>
        /// Constructor of ZVTService class
        /// </summary>
        /// <param name="iZVTProtocol"></param>
        public ZVTService(IZVTProtocol iZVTProtocol)
        {
            _iZVTProtocol = iZVTProtocol;
            _zvtConfiguration = AppConfig.getInstance().ZVTConfiguration;

            _iZVTProtocol.TraceEvent += TraceEventHandler;
            _isTransparentMode = false;
        }

        /// <summary>
        /// Common API for ZVT
        /// </summary>
        /// <param name="command">ZVT command</param>
        /// <returns>Error structure with code and message</returns>
        public Task<AppError> ExecuteCommandAsync(IZVTCommand command)
        {
            if (_comandTask != null && !_comandTask.IsCompleted)
            {
                if (!(command is ZVTBreakCommand) || ActiveCommand is ZVTBreakCommand)
                {
                    return Task.Run(() => { return AppError.ZVT_SERVICE_IS_BUSY; });
                }
            }

            if (command is ZVTBreakCommand && _comandTask != null && !_comandTask.IsCompleted)
            {
                // execute break command in parallel
                return Task.Run(() => { return _iZVTProtocol.SendCommand(command, true); });
            }

            _comandTask = Task.Run(() =>
            {
                ActiveCommand = command;
                TraceEvent?.Invoke(null);
                PrintEvent?.Invoke(null);
                DisplayEvent?.Invoke(null);
                ProgressBarEvent?.Invoke(0);
                AppError retCode = _ExecuteCommand(command);
                ActiveCommand = null;
                DisplayEvent?.Invoke(null);
                return retCode;
            });

            return _comandTask;
        }

        public AppError ExecuteCommand(IZVTCommand command)
        {
            Task<AppError> execTask = ExecuteCommandAsync(command);
            execTask.Wait();
            return execTask.Result;
        }

        /// <summary>
        /// Common API for ZVT executed in different thread
        /// </summary>
        /// <param name="command">ZVT command</param>
        /// <returns>Error structure with code and message</returns>
        private AppError _ExecuteCommand(IZVTCommand command)
        {
            string traceHead = "ZVTService::_ExecuteCommand ";

            // clear status info command for payment
            if (command is ZVTPayCommand && LastStatusInfoCommand != null && LastStatusInfoCommand is ZVTStatusInfoCommand &&
                (LastStatusInfoCommand as ZVTStatusInfoCommand).AplicationsDataList.Count > 0)
            {
                (command as ZVTPayCommand).PreselectedAID = SelectAppEvent?.Invoke((LastStatusInfoCommand as ZVTStatusInfoCommand).AplicationsDataList);
            }
            LastStatusInfoCommand = null;

            _iZVTProtocol.ClearInputBuffer();
            AppError retCode = _iZVTProtocol.SendCommand(command, false);
            if (retCode != AppError.APP_OK)
            {
                return retCode.Log(0, traceHead);
            }

            int timeout = _zvtConfiguration.T3TimeoutMs;

            // special case for Message or Menu commands - add display time out
            if (command.GetTag().SequenceEqual(ZVTDisplayTextWithFuncKeyCommand.Tag) ||
                command.GetTag().SequenceEqual(ZVTDisplayTextWithNumericalInputCommand.Tag))
            {
                byte[] displayDuration = (command as ZVTBaseCommand)?.DisplayDuration;
                if (displayDuration != null && displayDuration.Length == 1)
                {
                    timeout += displayDuration[0] * 1000;
                }
            }

            IZVTCommand receivedCommand;
            retCode = _iZVTProtocol.ReadCommand(out receivedCommand, timeout);
            if (receivedCommand != null)
            {
                LastReceivedCommand = receivedCommand;
            }
            if (retCode != AppError.APP_OK)
            {
                return retCode.Log(0, traceHead);
            }

            // every command should be confirmed with ACK message
            if (!(receivedCommand is ZVTAckCommand))
            {
                return AppError.ZVT_WRONG_ANSWER;
            }
            ZVTError zvError = ZVTError.ResolveError((receivedCommand as ZVTAckCommand).ErrorCode);
            if (zvError != ZVTError.ZVT_NO_ERROR)
            {
                return zvError.Log(0, traceHead);
            }
            if (!(command as ZVTBaseCommand).IsWaitForConclusion)
            {
                return AppError.APP_OK;
            }
            int T4Timeout = 0;
            while (true)
            {
                if (T4Timeout == 0)
                {
                    T4Timeout = _zvtConfiguration.T4TimeoutMs;
                }
                IZVTCommand ackCommand;
                if (_isTransparentMode)
                {
                    byte[] readBuffer = new byte[4096];
                    byte[] logBuffer = null;
                    int bytesRead = 0;
                    while (T4Timeout > 0)
                    {
                        bytesRead = readBuffer.Length;
                        retCode = _iZVTProtocol.ReadTransparent(readBuffer, 0, ref bytesRead, 50);
                        T4Timeout -= 50;
                        if (bytesRead > 0)
                        {
                            logBuffer = new byte[bytesRead];
                            Array.Copy(readBuffer, 0, logBuffer, 0, bytesRead);
                            break;
                        }
                        if (retCode != AppError.APP_OK)
                        {
                            if (retCode != AppError.RECEIVE_TIMEOUT_ERROR)
                            {
                                _isTransparentMode = false;
                                return retCode.Log(0, traceHead);
                            }
                        }
                        byte[] transmitData = AsReceiveEvent?.Invoke(50);
                        if (transmitData != null && transmitData.Length > 0)
                        {
                            _iZVTProtocol.SendTransparent(transmitData, 0, transmitData.Length);
                        }
                    }
                    if (bytesRead <= 0)
                    {
                        _isTransparentMode = false;
                        return retCode.Log(0, traceHead);
                    }

                    int hungUpCommandIndex = GetPatternIndexInArray(logBuffer, new byte[] { 0x06, 0xDB, 0x00 });
                    if (hungUpCommandIndex > -1)
                    {
                        if (hungUpCommandIndex > 0)
                        {
                            byte[] transmitData = new byte[hungUpCommandIndex];
                            byte[] hungUpData = new byte[3];
                            Array.Copy(logBuffer, 0, transmitData, 0, transmitData.Length);
                            Array.Copy(logBuffer, hungUpCommandIndex, hungUpData, 0, hungUpData.Length);
                            AsTransmitEvent?.Invoke(transmitData);
                            receivedCommand = ZVTHangUpCommand.ParseStatic(hungUpData);
                        }
                        else
                        {
                            receivedCommand = ZVTHangUpCommand.ParseStatic(logBuffer);
                        }
                        if (receivedCommand == null)
                        {
                            _isTransparentMode = false;
                            return AppError.ZVT_WRONG_ANSWER.Log(0, traceHead);
                        }
                        if (receivedCommand != null)
                        {
                            TraceEvent?.Invoke(receivedCommand.GetTrace());
                        }
                    }
                    else
                    {
                        AsTransmitEvent?.Invoke(logBuffer);
                        continue;
                    }
                }
                else
                {
                    retCode = _iZVTProtocol.ReadCommand(out receivedCommand, T4Timeout);
                    if (retCode != AppError.APP_OK)
                    {
                        return retCode.Log(0, traceHead);
                    }
                }
                // reset the T4 cycle time to use a reduced timeout for following transparent protocol received trace data
                // after T4 timeout the transparent mode tracing will end
                if (T4Timeout != 0)
                {
                    T4Timeout = 0;
                }
                if (receivedCommand != null)
                {
                    LastReceivedCommand = receivedCommand;
                }

                ackCommand = new ZVTAckCommand(0, false);

                if (receivedCommand.GetTag().SequenceEqual(ZVTCompletionCommand.Tag))
                {
                    // terminate
                    retCode = _iZVTProtocol.SendCommand(ackCommand, false);
                    ProgressBarEvent?.Invoke(0);
                    return retCode;
                }
                else if (receivedCommand is ZVTAbortCommand)
                {
                    _iZVTProtocol.SendCommand(ackCommand, false);
                    if (command is ZVTOpenedPreAuthCommand)
                    {
                        DisplayOpenedPreAuthEvent?.Invoke((receivedCommand as ZVTAbortCommand).OpenedPreAuthorizations);
                        return AppError.APP_OK;
                    }
                    else
                    {
                        zvError = ZVTError.ResolveError((receivedCommand as ZVTAbortCommand).ErrorCode);
                        if (zvError != ZVTError.ZVT_NO_ERROR)
                        {
                            ProgressBarEvent?.Invoke(0);
                            return zvError.Log(0, traceHead);
                        }
                        return ZVTError.ZVT_SYSTEM_ERROR;
                    }
                }
                else if (receivedCommand is ZVTIntermediateStatusCommand)
                {
                    ZVTIntermediateStatusCommand interCommand = receivedCommand as ZVTIntermediateStatusCommand;
                    DisplayEvent?.Invoke(interCommand.NotificationText);
                    T4Timeout = interCommand.TimeoutMin == 0 ? 0 : interCommand.TimeoutMin * 60 * 1000;
                }
                else if (receivedCommand is ZVTPrintTextBlockCommand)
                {
                    PrintEvent?.Invoke((receivedCommand as ZVTPrintTextBlockCommand).Text);
                }
                else if (receivedCommand is ZVTPrintLineCommand)
                {
                    PrintEvent?.Invoke((receivedCommand as ZVTPrintLineCommand).Text);
                }
                else if (receivedCommand.GetTag().SequenceEqual(ZVTStatusInfoCommand.Tag))
                {

                    LastStatusInfoCommand = receivedCommand;

                    if (command.GetTag().SequenceEqual(ZVTReadCardCommand.Tag))
                    {
                        //read card processing done
                        _iZVTProtocol.SendCommand(ackCommand, false);
                        return AppError.APP_OK;
                    }
                    else if (command.GetTag().SequenceEqual(ZVTPayCommand.Tag))
                    {
                        if (_zvtConfiguration.IssueOfGoods)
                        {
                            if ((receivedCommand as ZVTBaseCommand)?.ResultCode[0] == 0x00)
                            {
                                if (PartialApprovalEvent == null)
                                {
                                    ackCommand = new ZVTAckCommand(0, false);
                                }

                                else
                                {
                                    String partialApproval = PartialApprovalEvent.Invoke();
                                    if (partialApproval == null)
                                    {
                                        ackCommand = new ZVTAckCommand(0xFF, true);
                                    }
                                    else if (partialApproval != "")
                                    {
                                        ackCommand = new ZVTAckCommand(0x9D, true)
                                        {
                                            Amount = partialApproval
                                        };
                                    }
                                    else
                                    {
                                        ackCommand = new ZVTAckCommand(0, false);
                                    }
                                }
                            }
                        }
                    }
                    else if (command.GetTag().SequenceEqual(ZVTPreAuthorizationCommand.Tag) && _zvtConfiguration.IssueOfGoods)
                    {
                        if ((receivedCommand as ZVTBaseCommand)?.ResultCode[0] == 0x00)
                        {
                            if (PaymentConfirmationEvent == null || PaymentConfirmationEvent.Invoke())
                            {
                                ackCommand = new ZVTAckCommand(0, false);
                            }
                            else
                            {
                                ackCommand = new ZVTAckCommand(0xFF, true);
                            }
                        }
                    }
                    
                    else if (command is ZVTWriteFileCommand)
                    {
                        retCode = (command as ZVTWriteFileCommand).BuildAckCommand(receivedCommand as ZVTStatusInfoCommand, out ackCommand);
                        if (retCode != AppError.APP_OK)
                        {
                            ProgressBarEvent?.Invoke(0);
                            return retCode;
                        }
                        ProgressBarEvent?.Invoke((command as ZVTWriteFileCommand).GetProcessingPercentage());
                    }
                    else if (command is ZVTReadFileCommand)
                    {
                        Configuration.TLVList tlvList = new Configuration.TLVList((receivedCommand as ZVTStatusInfoCommand).TlvContainer);
                        Configuration.TLVTag fileCommandTag = tlvList.GetTag(0x2D);
                        Configuration.TLVTag fileIdTag = fileCommandTag?.TLVList?.GetTag(0x1D);
                        Configuration.TLVTag fileAddressTag = fileCommandTag?.TLVList?.GetTag(0x1E);
                        Configuration.TLVTag fileDataTag = fileCommandTag?.TLVList?.GetTag(0x1C);
                        if (fileIdTag != null && fileDataTag != null && fileIdTag.Value.Length > 0 && fileDataTag.Value.Length > 0)
                        {
                            byte fileId = fileIdTag.Value[fileIdTag.Value.Length - 1];
                            uint fileAddress = 0;
                            if (fileAddressTag != null && fileAddressTag.Value.Length > 0)
                            {
                                for (int i = 0; i < fileAddressTag.Value.Length; i++)
                                {
                                    fileAddress <<= 8;
                                    fileAddress |= fileAddressTag.Value[i];
                                }
                            }
                            ReadFileDataBlockEvent?.Invoke(fileId, fileAddress, fileDataTag.Value);
                        }
                    }
                }
                else if (receivedCommand is ZVTRequestFileCommand)
                {
                    if (command is ZVTWriteFileCommand)
                    {
                        retCode = (command as ZVTWriteFileCommand).BuildAckCommand(receivedCommand as ZVTRequestFileCommand, out ackCommand);
                        if (retCode != AppError.APP_OK)
                        {
                            ProgressBarEvent?.Invoke(0);
                            return retCode;
                        }
                        ProgressBarEvent?.Invoke((command as ZVTWriteFileCommand).GetProcessingPercentage());
                    }
                }
                else if (receivedCommand is ZVTDialUpCommand)
                {
                    retCode = AsDialUpEvent?.Invoke((byte)(receivedCommand as ZVTDialUpCommand).AddressId);
                    if (retCode != AppError.APP_OK)
                    {
                        ackCommand = new ZVTAckCommand(ZVTError.ZVT_DIAL_UP_ERROR.ErrorCode, true);
                    }
                }
                else if (receivedCommand is ZVTHangUpCommand)
                {
                    _isTransparentMode = false;
                    AsHangUpEvent?.Invoke();
                }
                else if (receivedCommand is ZVTDialUpTransmitDataCommand)
                {
                    retCode = AsTransmitEvent?.Invoke((receivedCommand as ZVTDialUpTransmitDataCommand).TransmitData);
                    if (retCode != AppError.APP_OK)
                    {
                        ackCommand = new ZVTAckCommand(ZVTError.ZVT_DIAL_UP_ERROR.ErrorCode, true);
                    }
                }
                else if (receivedCommand is ZVTDialUpReceiveDataCommand)
                {
                    byte[] rcvData = AsReceiveEvent?.Invoke(10000);
                    ackCommand = new ZVTAckCommand(0, rcvData, false);
                }
                else if (receivedCommand is ZVTDialTransparentModeCommand)
                {
                    _isTransparentMode = true;
                }
                else if (receivedCommand is ZVTAckCommand)
                {
                    continue;
                }

                retCode = _iZVTProtocol.SendCommand(ackCommand, false);
                if (retCode != AppError.APP_OK)
                {
                    break;
                }
            }
            return retCode.Log(0, traceHead);
        }

        private void TraceEventHandler(string msg)
        {
            TraceEvent?.Invoke(msg);
        }

        private int GetPatternIndexInArray(byte[] array, byte[] pattern)
        {
            int fidx = 0;
            int idx = Array.FindIndex(array, 0, array.Length, b => (fidx = (b == pattern[fidx]) ? fidx + 1 : (b == pattern[0] ? 1 : 0)) == pattern.Length);
            return idx >= pattern.Length - 1 ? idx - (pattern.Length - 1) : -1;
        }

        /// <summary>
        /// This event is fired during the processing of a command to provide information to be traced (or logged usually).
        /// Should be handled to register as trace provider.
        /// </summary>
        public event Action<string> TraceEvent;
    }
}
