/*
 * Runs OPI request/response exchanges and bridges the terminal's device requests to UI callbacks.
 * ExecuteCommand and ExecuteCommandAsync admit one command at a time, tracked by _comandTask and
 * ActiveCommand, and only an abort may interrupt a running command. _ExecuteCommand sends the
 * command and waits for its response. Device requests that arrive on the command channel, or on
 * connections accepted through ListenDeviceRequest, go through HandleDeviceRequest, which raises
 * the display, print, confirmation and input events and answers the terminal. Per-target timer
 * tasks clear display texts after the requested timeout.
 */
using QUALARA.Error;
using QUALARA.Configuration.App;
using System;
using System.Linq;
using System.Threading.Tasks;
using QUALARA.IO.Protocols.OPI.Commands;
using QUALARA.Configuration.App.Sections.OPI;
using QUALARA.Log;
using System.Threading;
using QUALARA.IO.Connections;

namespace QUALARA.IO.Protocols.OPI
{
    public class OPIService
    {
        /// <summary>
        /// Passing null to these events means clear. All four get null at the start of each
        /// command, and the two display events also get null when their timeout ends.
        /// </summary>
        public event Action<string> DisplayCustomerEvent;
        public event Action<string> DisplayCashierEvent;
        public event Action<String> PrintEvent;
        public event Action<string> TraceEvent;
        /// <summary>
        /// Receives the prompt text; true answers Y and false answers N. With no subscriber the
        /// confirmation is answered Y.
        /// </summary>
        public event Func<string, bool> ConfirmationRequest;
        /// <summary>
        /// Receives the prompt text and the request's input details. Returning null, or having no
        /// subscriber, makes the input result Failure.
        /// </summary>
        public event Func<string, OPIDeviceRequestCommand.InputClass, string> StringInputRequest;

        private IOPIProtocol _opiProtocol;
        private OPIConfiguration _opiConfig;
        /// <summary>
        /// Task of the current or most recent command; while it is not completed the service counts
        /// as busy.
        /// </summary>
        private Task<AppError> _comandTask;
        private Task _customerTimeoutTask;
        private Task _cashierTimeoutTask;
        private CancellationTokenSource _customerTimeoutCancel;
        private CancellationTokenSource _cashierTimeoutCancel;


        public OPIService(IOPIProtocol opiProtocol)
        {
            _opiProtocol = opiProtocol;
            _opiConfig = AppConfig.getInstance().OPIConfiguration;
            _opiProtocol.TraceEvent += TraceEventHandler;
        }


        public Task<AppError> ExecuteCommandAsync(IOPICommand command)
        {
            // While a command runs, only an abort is let through, and not while an abort is itself
            // the active command.
            if (_comandTask != null && !_comandTask.IsCompleted)
            {
                if (!(command is OPIAbortCommand) || ActiveCommand is OPIAbortCommand)
                {
                    return Task.Run(() =>
                    {
                        return AppError.OPI_SERVICE_IS_BUSY;
                    });
                }
            }

            // An abort is not run as a command of its own. While a command is running, it sends a
            // new abort on the same protocol alongside the pending read. When the service is idle,
            // it returns APP_OK without sending anything.
            if (command is OPIAbortCommand)
            {
                if (_comandTask != null && !_comandTask.IsCompleted)
                {
                    return Task.Run(() =>
                    {
                        return SendAsyncBreak();
                    });
                }
                else
                {
                    return Task.Run(() =>
                    {
                        return AppError.APP_OK;
                    });
                }
            }
            else
            {
                // Stops pending display timers and clears trace, print and both displays before
                // the new command starts, so the previous command's output is not left showing.
                _comandTask = Task.Run(() =>
                {
                    _cashierTimeoutCancel?.Cancel();
                    _customerTimeoutCancel?.Cancel();
                    TraceEvent?.Invoke(null);
                    PrintEvent?.Invoke(null);
                    DisplayCustomerEvent?.Invoke(null);
                    DisplayCashierEvent?.Invoke(null);

                    ActiveCommand = command;
                    AppError retValue = _ExecuteCommand(command);
                    ActiveCommand = null;

                    return retValue;
                });

                return _comandTask;
            }
        }

        /// <summary>
        /// Blocking counterpart of ExecuteCommandAsync with the same busy and abort rules. The work
        /// still runs in _comandTask, so concurrent callers see the service as busy.
        /// </summary>
        public AppError ExecuteCommand(IOPICommand command)
        {
            if (_comandTask != null && !_comandTask.IsCompleted)
            {
                if (!(command is OPIAbortCommand) || ActiveCommand is OPIAbortCommand)
                {
                    return AppError.OPI_SERVICE_IS_BUSY;
                }
            }

            if (command is OPIAbortCommand)
            {
                if (_comandTask != null && !_comandTask.IsCompleted)
                {
                    return SendAsyncBreak();
                }
                else
                {
                    return AppError.APP_OK;
                }
            }
            else
            {
                _comandTask = Task.Run(() =>
                {
                    _cashierTimeoutCancel?.Cancel();
                    _customerTimeoutCancel?.Cancel();
                    TraceEvent?.Invoke(null);
                    PrintEvent?.Invoke(null);
                    DisplayCustomerEvent?.Invoke(null);
                    DisplayCashierEvent?.Invoke(null);

                    ActiveCommand = command;
                    AppError retValue = _ExecuteCommand(command);
                    ActiveCommand = null;

                    return retValue;
                });
                _comandTask.Wait();

                return _comandTask.Result;
            }
        }

        public void ListenDeviceRequest(ISocketServerConnection deviceServer)
        {
            deviceServer.AcceptEvent = DeviceAcceptHandler;
            deviceServer.DoListen();
        }

        public IOPICommand ActiveCommand
        {
            get; private set;
        }

        AppError _ExecuteCommand(IOPICommand command)
        {
            string methodName = "OPIService::ExecuteCommand ";
            // Discards anything already buffered so that a stale message is not taken as this
            // command's reply.
            _opiProtocol.ClearInputBuffer();

            AppError appErr = _opiProtocol.SendCommand(command);

            if (appErr != AppError.APP_OK)
            {
                appErr.Log(LogEntriesEnums.AppStart, methodName);
                return appErr;
            }

            IOPICommand iopiCommand = null;
            // Reads until a message deriving from OPIBaseResponseCommand arrives. Device requests
            // in between are answered inline, and unparsed (null) messages are skipped. Any read
            // error, including the 180000 ms (three-minute) timeout, ends the exchange with that
            // error.
            while (!(iopiCommand is OPIBaseResponseCommand))
            {
                appErr = _opiProtocol.ReadCommand(out iopiCommand, 180000);

                if (appErr != AppError.APP_OK)
                {
                    appErr.Log(LogEntriesEnums.AppStart, methodName);
                    return appErr;
                }

                if (iopiCommand is OPIDeviceRequestCommand)
                {
                    // A failure here is logged inside HandleDeviceRequest; either way the loop
                    // goes on with the next read.
                    appErr = HandleDeviceRequest(_opiProtocol, iopiCommand);
                }
            }

            // Maps the response's OverallResult to an error through its enum name. Anything other
            // than OPI_NO_ERROR is logged and returned; otherwise the method returns APP_OK.
            appErr = OPIError.ResolveError((iopiCommand as OPIBaseResponseCommand).OverallResult.ToString());
            if (appErr != OPIError.OPI_NO_ERROR)
            {
                return appErr.Log(LogEntriesEnums.AppStart, methodName);
            }

            return AppError.APP_OK;
        }

        void TraceEventHandler(string msg)
        {
            TraceEvent?.Invoke(msg);
        }

        /// <summary>
        /// Sends a fresh OPIAbortCommand without waiting for a reply. Any answer is read by the
        /// running command's loop, the only reader on this protocol.
        /// </summary>
        AppError SendAsyncBreak()
        {
            OPIAbortCommand opiCommand = new OPIAbortCommand();
            return _opiProtocol.SendCommand(opiCommand);
        }

        /// <summary>
        /// Serves one accepted connection until the peer disconnects. It reads with a 500 ms
        /// timeout in a loop, ignores other errors such as timeouts, and answers each device
        /// request on this same connection.
        /// </summary>
        void DeviceAcceptHandler(ISocketClientConnection deviceConnection)
        {
            OPIProtocol opiProtocol = new OPIProtocol(deviceConnection);
            opiProtocol.TraceEvent += TraceEventHandler;

            while (true)
            {
                IOPICommand iopiCommand = null;
                if (opiProtocol.ReadCommand(out iopiCommand, 500) == AppError.HOST_DISCONNECTED_ERROR)
                {
                    break;
                }

                if(iopiCommand is OPIDeviceRequestCommand)
                {
                    HandleDeviceRequest(opiProtocol, iopiCommand);
                }
            }
        }

        /// <summary>
        /// Builds a Success response that echoes the request's type, workstation ID and request ID,
        /// fills its output or input part from the UI callbacks, and sends it on the given
        /// protocol. Returns OPI_WRONG_COMMAND for anything that is not a device request.
        /// </summary>
        AppError HandleDeviceRequest(IOPIProtocol opiProtocol, IOPICommand opiCommand)
        {
            string textToPrintOrDisplay = "";

            if (!(opiCommand is OPIDeviceRequestCommand))
            {
                return AppError.OPI_WRONG_COMMAND;
            }
            OPIDeviceRequestCommand opiDeviceRequestCommand = (opiCommand as OPIDeviceRequestCommand);

            OPIDeviceResponseCommand opiResponseCommand = new OPIDeviceResponseCommand()
            {
                RequestType = opiDeviceRequestCommand.RequestType,
                WorkstationID = opiDeviceRequestCommand.WorkstationID,
                RequestID = opiDeviceRequestCommand.RequestID,
                OverallResult = OverallResult.Success
            };


            if(opiDeviceRequestCommand.Output?.TextLines!=null)
            {
                // Text lines are joined with Environment.NewLine into the single string passed to
                // each event and callback.
                textToPrintOrDisplay = string.Join(Environment.NewLine, opiDeviceRequestCommand.Output.TextLines.Select(l => l.Text));
            }

            AppError appErr;
            if (opiDeviceRequestCommand.RequestType == RequestType.Output)
            {
                if(opiDeviceRequestCommand.Output.OutDeviceTarget == OutDeviceTarget.Cashier)
                {
                    // Cancelling the old timer still runs its ContinueWith, which clears the
                    // display. Waiting for that task means the clear happens before the new text
                    // is shown rather than after it.
                    _cashierTimeoutCancel?.Cancel();
                    _cashierTimeoutTask?.Wait();
                    _cashierTimeoutCancel = new CancellationTokenSource();

                    // TimeOut is in seconds: a value of 5 gives a 5000 ms delay before the cashier
                    // display is cleared.
                    _cashierTimeoutTask = Task.Delay(opiDeviceRequestCommand.Output.TimeOut * 1000, _cashierTimeoutCancel.Token)
                        .ContinueWith((t) =>
                        {
                            DisplayCashierEvent?.Invoke(null);
                        });

                    DisplayCashierEvent?.Invoke(textToPrintOrDisplay);
                }
                else if (opiDeviceRequestCommand.Output.OutDeviceTarget == OutDeviceTarget.CustomerDisplay)
                {
                    _customerTimeoutCancel?.Cancel();
                    _customerTimeoutTask?.Wait();
                    _customerTimeoutCancel = new CancellationTokenSource();

                    _customerTimeoutTask = Task.Delay(opiDeviceRequestCommand.Output.TimeOut * 1000, _customerTimeoutCancel.Token)
                        .ContinueWith((t) =>
                        {
                            DisplayCustomerEvent?.Invoke(null);
                        });

                    DisplayCustomerEvent?.Invoke(textToPrintOrDisplay);
                }
                else if(opiDeviceRequestCommand.Output.OutDeviceTarget == OutDeviceTarget.Printer)
                {
                    PrintEvent?.Invoke(textToPrintOrDisplay);
                }

                // The output result is reported as Success for every target, including targets
                // that none of the branches handle.
                opiResponseCommand.Output = new OPIDeviceResponseCommand.OutputClass();
                opiResponseCommand.Output.OutResult = OverallResult.Success;
            }
            else if (opiDeviceRequestCommand.RequestType == RequestType.Input)
            {
                // InResult starts as Success and becomes Failure only when a number, amount, key
                // or character input yields null. Other input types are answered Success with no
                // value.
                opiResponseCommand.Input = new OPIDeviceResponseCommand.InputClass();
                opiResponseCommand.Input.InResult = OverallResult.Success;

                // cashier confirmation
                if(opiDeviceRequestCommand.Input.Command.Type==InputCommand.GetConfirmation)
                {
                    if(ConfirmationRequest==null)
                    {
                        opiResponseCommand.Input.InputValue.InString = "Y";
                    }
                    else
                    {
                        opiResponseCommand.Input.InputValue.InString = ConfirmationRequest(textToPrintOrDisplay) ? "Y" : "N";
                    }
                }
                // cashier input number GetNumber
                else if (opiDeviceRequestCommand.Input.Command.Type == InputCommand.GetNumber)
                {
                    string inputResult = StringInputRequest?.Invoke(textToPrintOrDisplay, opiDeviceRequestCommand.Input);

                    if(inputResult!=null)
                    {
                        // A number goes into InNumber, while amount, key and character inputs go
                        // into InString.
                        opiResponseCommand.Input.InputValue.InNumber = inputResult;
                    }
                    else
                    {
                        opiResponseCommand.Input.InResult = OverallResult.Failure;
                    }
                }
                // cashier input GetAmount, GetAnyKey, GetChar
                else if (opiDeviceRequestCommand.Input.Command.Type==InputCommand.GetAmount || 
                         opiDeviceRequestCommand.Input.Command.Type == InputCommand.GetAnyKey || 
                         opiDeviceRequestCommand.Input.Command.Type==InputCommand.GetChar)
                {
                    string inputResult = StringInputRequest?.Invoke(textToPrintOrDisplay, opiDeviceRequestCommand.Input);

                    if (inputResult != null)
                    {
                        opiResponseCommand.Input.InputValue.InString = inputResult;
                    }
                    else
                    {
                        opiResponseCommand.Input.InResult = OverallResult.Failure;
                    }
                }

            }

            // The response is sent even when an input failed; the failure is carried in InResult.
            appErr = opiProtocol.SendCommand(opiResponseCommand);

            if(appErr!=AppError.APP_OK)
            {
                appErr.Log(LogEntriesEnums.AppStart, $"{typeof(OPIService).Name}::HandleDeviceRequest ");
            }

            return appErr;
        }

    }
}
