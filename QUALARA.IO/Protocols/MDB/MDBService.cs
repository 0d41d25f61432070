/*
 * Drives a cashless payment reader over an MDB protocol link from the machine side, with a
 * background task that polls the reader and a set of public calls that queue commands for it.
 * Callers never send directly: _ExecuteCommand puts one command in _sendCommand under lock(this),
 * and the poll loop sends it in place of its next poll. The caller thread then waits on _sentEvent
 * and _receiveEvent, which the loop sets once the send succeeds and the matching response arrives.
 * Each response updates shared state (negotiated level, scale, optional features, MdbState,
 * transfer context), raises the display, print, trace, select or malfunction events, or starts
 * follow-up commands on separate tasks. Initialize runs whenever the reader reports a reset, and
 * the state stays Reset until it succeeds.
 */
using QUALARA.Configuration.App.Sections.MDB;
using QUALARA.Error;
using QUALARA.IO.Protocols.MDB.Commands;
using QUALARA.IO.Protocols.MDB.Commands.CVEND;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QUALARA.IO.Protocols.MDB
{
  public class MDBService
  {
    /// <summary>
    /// Settings read throughout, such as the cashless address, decimal places, vend mode, base
    /// currency and display size.
    /// </summary>
    private MDBConfiguration _mdbConfig;
    private IMDBProtocol _mdbProtocol;
    private Task _pollTask;
    private CancellationTokenSource _pollTaskCancel;
    /// <summary>
    /// Set by the poll loop once _sendCommand has been sent successfully; WaitForSent blocks on it.
    /// </summary>
    private ManualResetEvent _sentEvent;
    /// <summary>
    /// Set by the poll loop when a response of the _expectedResponse type arrives, or when an
    /// out-of-sequence or just-reset response releases the waiter without a result.
    /// </summary>
    private ManualResetEvent _receiveEvent;
    /// <summary>
    /// Response type the current waiter expects. Null means nobody is waiting, so the poll loop
    /// does no matching.
    /// </summary>
    private Type _expectedResponse;
    /// <summary>
    /// Progress of a file transfer in either direction, shared by the poll loop and _ExecuteCommand
    /// under lock(this).
    /// </summary>
    private FtlContext _xFtl;
    private bool _negotiatedBatteryMode;
    private ushort _cashlessCurrency;
    /// <summary>
    /// Reader scale factor from the config data response. Until that response arrives it is 1, and
    /// it multiplies reader amounts into terminal units.
    /// </summary>
    private uint _termScaleFactor;
    /// <summary>
    /// Difference between the reader's and the configured decimal places. A positive value divides
    /// amounts by 10 per step and a negative one multiplies; see the funds calculation in
    /// PollHandler.
    /// </summary>
    private int _termDecPlacesCorrection;
    /// <summary>
    /// Optional feature bits, first taken from the reader's expansion ID response and then masked
    /// by Initialize. Bit 1 allows file transfer, 8 allows refund and 32 keeps the reader always
    /// idle.
    /// </summary>
    private uint _negotiatedOptFeatures;
    private ushort _selectedProduct;
    private uint _selectedAmount;
    private bool _selectedRefund;
    /// <summary>
    /// Single slot that hands a command to the poll loop. The loop clears it after each send
    /// attempt.
    /// </summary>
    private IMDBCommand _sendCommand;
    /// <summary>
    /// Last task started by ExecuteCommandAsync, used only for the busy check. Commands issued
    /// internally by the poll loop bypass it.
    /// </summary>
    private Task<AppError> _comandTask;

    /// <summary>
    /// Subscribes to protocol trace messages and starts the poll task right away. The state is
    /// Reset, so ExecuteCommandAsync refuses every command except a reset until Initialize has run.
    /// </summary>
    public MDBService(IMDBProtocol mdbProtocol, MDBConfiguration mdbConfig)
    {
      this._mdbConfig = mdbConfig;
      this._mdbProtocol = mdbProtocol;
      this._mdbProtocol.TraceEvent += this.TraceEventHandler;
      this.MdbState = MdbState.Reset;
      this._sentEvent = new ManualResetEvent(false);
      this._receiveEvent = new ManualResetEvent(false);
      this._selectedProduct = 1;
      this._selectedAmount = 100U;
      this._xFtl = new FtlContext();
      this.NegotiatedReaderLevel = this._mdbConfig.ReaderLevelType;
      this._negotiatedBatteryMode = this._mdbConfig.BatteryOperatedMode;
      this._termScaleFactor = 1U;
      // Before the reader reports its own decimal places, the correction counts as if the reader
      // had none.
      this._termDecPlacesCorrection = -this._mdbConfig.DecimalPlaces;
      this._negotiatedOptFeatures = 0U;
      this._selectedProduct = 0;
      this._pollTaskCancel = new CancellationTokenSource();
      this._pollTask = new Task(this.PollHandler);
      this._pollTask.Start();
    }

    public event Action<string> DisplayEvent;

    public event Action<string> PrintEvent;

    public event Action<string> TraceEvent;

    public event Action<AppError> InitializationCompleteEvent;

    public event Action<byte> MalfunctionEvent;

    public event Action<string> SelectEvent;

    public event Func<bool> IssueOfGoodsEvent;

    public bool IsSleepAllowed
    {
      get
      {
        return this._negotiatedBatteryMode;
      }
    }

    public bool IsRefundAllowed
    {
      get
      {
        // Feature bit 8, which Initialize allows only when refunds are enabled in the
        // configuration.
        return (this._negotiatedOptFeatures & 8) != 0;
      }
    }

    public bool IsFtlAllowed
    {
      get
      {
        return (this._negotiatedOptFeatures & 1) != 0;
      }
    }

    public bool IsAlwaysIdle
    {
      get
      {
        return (this._negotiatedOptFeatures & 32) != 0;
      }
    }

    public MdbState MdbState { get; private set; }

    public ReaderLevelType NegotiatedReaderLevel { get; private set; }

    /// <summary>
    /// In Extended vend mode with state Enabled, only stores the selection; the vend request goes
    /// out later, when the reader begins a session. In Idle or AlwaysIdle it sends the request at
    /// once and moves to Vend. In any other state the command stays null, which _ExecuteCommand
    /// completes with APP_OK, or which is rejected as not initialized while the state is Reset.
    /// </summary>
    public Task<AppError> Pay(uint amount, ushort productNumber)
    {
      IMDBCommand mdbCommand = null;
      if (this._mdbConfig.VendMode == VendModeType.Extended && this.MdbState == MdbState.Enabled)
      {
        this._selectedProduct = productNumber;
        this._selectedAmount = amount;
        this._selectedRefund = false;
      }
      else if (this.MdbState == MdbState.Idle || this.MdbState == MdbState.AlwaysIdle)
      {
        this._selectedProduct = productNumber;
        this.MdbState = MdbState.Vend;
        mdbCommand = new MDBVendingRequestCommand(this._mdbConfig.CashlessAddress, this.NegotiatedReaderLevel, amount, this._termDecPlacesCorrection, this._termScaleFactor, this._selectedProduct);
      }
      return this.ExecuteCommandAsync(mdbCommand);
    }

    /// <summary>
    /// Same as Pay, but it sends or stores a negative vend request. The stored refund flag makes
    /// the session handler choose the negative request later.
    /// </summary>
    public Task<AppError> Refund(uint amount, ushort productNumber)
    {
      IMDBCommand mdbCommand = null;
      if (this._mdbConfig.VendMode == VendModeType.Extended && this.MdbState == MdbState.Enabled)
      {
        this._selectedProduct = productNumber;
        this._selectedAmount = amount;
        this._selectedRefund = true;
      }
      else if (this.MdbState == MdbState.Idle || this.MdbState == MdbState.AlwaysIdle)
      {
        this._selectedProduct = productNumber;
        this.MdbState = MdbState.Vend;
        mdbCommand = new MDBNegVendingRequestCommand(this._mdbConfig.CashlessAddress, this.NegotiatedReaderLevel, amount, this._termDecPlacesCorrection, this._termScaleFactor, this._selectedProduct);
      }
      return this.ExecuteCommandAsync(mdbCommand);
    }

    /// <summary>
    /// Must run before the command is published, so a fast response cannot arrive before the
    /// expected type is set.
    /// </summary>
    private void WaitResponseInit(Type reponseCmd)
    {
      this._receiveEvent.Reset();
      this._expectedResponse = reponseCmd;
    }

    /// <summary>
    /// Keeps waiting in further msec periods for as long as a file receive is active. An incoming
    /// transfer therefore extends the timeout until it ends.
    /// </summary>
    private bool WaitForResponse(int msec)
    {
      do
      {
        if (this._receiveEvent.WaitOne(msec))
          return true;
      }
      while (this._xFtl.receiveActive);
      return false;
    }

    private void WaitSentInit()
    {
      this._sentEvent.Reset();
    }

    private bool WaitForSent(int msec)
    {
      return this._sentEvent.WaitOne(msec);
    }

    /// <summary>
    /// Fails fast with MDB_NOT_INITIALIZED or MDB_SERVICE_IS_BUSY. In both cases the task is
    /// already complete, and neither the events nor the command are touched.
    /// </summary>
    public Task<AppError> ExecuteCommandAsync(IMDBCommand mdbCommand)
    {
      if (this.MdbState == MdbState.Reset && !(mdbCommand is MDBResetCommand))
        return Task.Run<AppError>(() => AppError.MDB_NOT_INITIALIZED);
      if (this._comandTask != null && !this._comandTask.IsCompleted)
        return Task.Run<AppError>(() => AppError.MDB_SERVICE_IS_BUSY);
      this._comandTask = Task.Run<AppError>(() =>
      {
        // Each subscriber gets null, or 0 for MalfunctionEvent, before the command starts.
        this.TraceEvent?.Invoke(null);
        this.PrintEvent?.Invoke(null);
        this.DisplayEvent?.Invoke(null);
        this.MalfunctionEvent?.Invoke(0);
        return this._ExecuteCommand(mdbCommand);
      });
      return this._comandTask;
    }

    /// <summary>
    /// Cancels the poll token and blocks until the loop sees it, which can take up to one poll
    /// interval or sleep delay.
    /// </summary>
    public void Dispose()
    {
      if (this._pollTask == null || this._pollTask.IsCompleted)
        return;
      this._pollTaskCancel.Cancel();
      this._pollTask.Wait();
    }

    /// <summary>
    /// Only changes the state. PollHandler then stops polling and checks back every 500 ms.
    /// </summary>
    public void Sleep()
    {
      if (this.IsSleepAllowed && this.MdbState != MdbState.Sleep)
        this.MdbState = MdbState.Sleep;
    }

    /// <summary>
    /// Wakes the link and goes back to AlwaysIdle or Enabled according to the negotiated feature
    /// bit 32.
    /// </summary>
    public void Wake()
    {
      if (this.MdbState != MdbState.Sleep)
        return;
      this._mdbProtocol.Wake();
      if (this.IsAlwaysIdle)
        this.MdbState = MdbState.AlwaysIdle;
      else
        this.MdbState = MdbState.Enabled;
    }

    /// <summary>
    /// Each pass builds one request, sends it, handles the response, and waits one poll interval.
    /// Priority from lowest to highest is a plain poll, the next file transfer step, and then a
    /// queued _sendCommand, which overrides either of the others. Everything except the delays runs
    /// under lock(this). Follow-up commands are started on separate tasks because _ExecuteCommand
    /// waits for this loop to send them; a call on this thread would wait for itself.
    /// </summary>
    private void PollHandler()
    {
      CancellationToken token = this._pollTaskCancel.Token;
      IMDBCommand mdbCommand = null;
      while (!token.IsCancellationRequested)
      {
        if (this.MdbState == MdbState.Sleep)
        {
          Task.Delay(500).Wait();
        }
        else
        {
          IMDBCommand request = null;
          IMDBRequestResponse response = null;
          lock (this)
          {
            // While receiving, the first pass after a block or a transfer request sends
            // OK-to-send. PollCnt then counts passes without a block, and reaching 40 abandons the
            // receive with a retry/deny.
            if (this._xFtl.receiveActive && this._xFtl.NumBlocks > 0)
            {
              if (this._xFtl.PollCnt == 0)
                request = new MDBFtlOkToSendCommand(this._mdbConfig.CashlessAddress);
              ++this._xFtl.PollCnt;
              if (this._xFtl.PollCnt == 40)
              {
                this._xFtl.receiveActive = false;
                request = new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0);
              }
            }
            else if (this._xFtl.sendActive)
            {
              // Sends one block per pass and advances the index. With 3 blocks it sends blocks 0,
              // 1 and 2 on successive passes, then clears sendActive.
              if (this._xFtl.NextExpectedBlockId < this._xFtl.NumBlocks)
              {
                request = new MDBFtlSendBlockCommand(this._mdbConfig.CashlessAddress, this._xFtl.NextExpectedBlockId, this._xFtl.SendDataBuf);
                ++this._xFtl.NextExpectedBlockId;
              }
              if (this._xFtl.NextExpectedBlockId == this._xFtl.NumBlocks)
                this._xFtl.sendActive = false;
            }
            if (this._sendCommand != null)
            {
              request = this._sendCommand;
              // Remembered outside the loop body, so the matching response can later be attached
              // to the command that asked for it.
              mdbCommand = request;
            }
            if (request == null)
              request = new MDBPollCommand(this._mdbConfig.CashlessAddress);
            // The 100 passed here is the protocol's response timeout argument; the result and
            // response decide everything below.
            AppError appError = this._mdbProtocol.SendReceiveCommand(request, out response, 100);
            // Only a successful send releases WaitForSent. After a failure the slot is still
            // cleared, so the caller times out after 2000 ms.
            if (this._sendCommand != null && appError == AppError.APP_OK)
              this._sentEvent.Set();
            this._sendCommand = null;
            if (appError == AppError.APP_OK && response != null)
            {
              if (response is MDBJustResetResponse)
              {
                // A reset during Initialize is ignored here, so initialization does not restart
                // itself. Otherwise initialization runs again on a separate task.
                if (this.MdbState != MdbState.Initializing)
                {
                  this.MdbState = MdbState.Reset;
                  Task.Run<AppError>(() => this.Initialize());
                }
              }
              else if (response is MDBReaderConfigDataResponse)
              {
                MDBReaderConfigDataResponse configDataResponse = response as MDBReaderConfigDataResponse;
                // The low 4 bits hold the reader's level. A level-2 reader caps a higher
                // configured level at Level2, and 0 or 1 forces Level1.
                if ((configDataResponse.ReaderFeatureLevel & 15) == 2 && this.NegotiatedReaderLevel > ReaderLevelType.Level2)
                  this.NegotiatedReaderLevel = ReaderLevelType.Level2;
                else if ((configDataResponse.ReaderFeatureLevel & 15) <= 1)
                  this.NegotiatedReaderLevel = ReaderLevelType.Level1;
                this._mdbProtocol.SetReaderLevel(this.NegotiatedReaderLevel);
                this._cashlessCurrency = configDataResponse.CurrencyCode;
                // Keeps only the low 12 bits of the currency code, the same mask used when
                // comparing a session's currency.
                this._cashlessCurrency &= 4095;
                this._termScaleFactor = configDataResponse.ScaleFactor;
                this._termDecPlacesCorrection = configDataResponse.DecimalPlaces - this._mdbConfig.DecimalPlaces;
                // Battery mode needs both the configuration and the reader's bit 128.
                if (this._mdbConfig.BatteryOperatedMode && (configDataResponse.ReaderFeatureLevel & 128) == 128)
                  this._negotiatedBatteryMode = true;
                else
                  this._negotiatedBatteryMode = false;
              }
              else if (response is MDBExpansionRequestIdResponse)
              {
                // Features are accepted only above Level2. Initialize later masks them with what
                // the configuration allows.
                if (this.NegotiatedReaderLevel > ReaderLevelType.Level2)
                  this._negotiatedOptFeatures = (response as MDBExpansionRequestIdResponse).OptionalFeatures;
              }
              else if (response is MDBBeginSessionRequest)
              {
                MDBBeginSessionRequest sessionRequest = response as MDBBeginSessionRequest;
                // Only Level3_Euro compares currencies. On a mismatch the session is closed after
                // 2 s, and continue leaves the lock and skips the response matching and the poll
                // delay below.
                if (this.NegotiatedReaderLevel == ReaderLevelType.Level3_Euro && (sessionRequest.CurrencyCode & 4095) != this._mdbConfig.BaseCurrency)
                {
                  this.DisplayEvent?.Invoke("\nCurrency\nmismatch!");
                  Task.Run<AppError>(() =>
                  {
                    Task.Delay(2000).Wait();
                    return this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress));
                  });
                  continue;
                }
                // Extended mode sends the selection stored by Pay or Refund now that the reader
                // has opened a session.
                if (this._mdbConfig.VendMode == VendModeType.Extended)
                {
                  Task.Run<AppError>(() => this._ExecuteCommand(this._selectedRefund
                    ? (IMDBCommand) new MDBNegVendingRequestCommand(this._mdbConfig.CashlessAddress, this.NegotiatedReaderLevel, this._selectedAmount, this._termDecPlacesCorrection, this._termScaleFactor, this._selectedProduct)
                    : new MDBVendingRequestCommand(this._mdbConfig.CashlessAddress, this.NegotiatedReaderLevel, this._selectedAmount, this._termDecPlacesCorrection, this._termScaleFactor, this._selectedProduct)));
                  this.MdbState = MdbState.Vend;
                }
                else if (sessionRequest.FundsAvailable == -1)
                {
                  this.SelectEvent?.Invoke("\n");
                }
                else
                {
                  // Example with funds 250, scale 1 and correction 1: 250*1 = 250, one division by
                  // 10 gives 25. With correction -2 the result would be 25000.
                  int funds = sessionRequest.FundsAvailable * (int) this._termScaleFactor;
                  for (int index = this._termDecPlacesCorrection; index < 0; ++index)
                    funds *= 10;
                  for (int index = this._termDecPlacesCorrection; index > 0; --index)
                    funds /= 10;
                  this.SelectEvent?.Invoke("\n" + this._mdbConfig.FormatAmountString(funds) + "\n");
                }
                if (this.MdbState == MdbState.Enabled || this.MdbState == MdbState.AlwaysIdle)
                  this.MdbState = MdbState.Idle;
              }
              else if (response is MDBDisplayDataRequest)
              {
                MDBDisplayDataRequest displayDataRequest = response as MDBDisplayDataRequest;
                string displayText = Encoding.GetEncoding(this._mdbConfig.DisplayEncoding).GetString(displayDataRequest.Text, 0, displayDataRequest.Text.Length);
                // Breaks the text into rows by inserting a newline after each row of columns. The
                // index is added to the position to account for the newlines already inserted.
                // With 4 rows of 16, inserts go at 16, 33 and 50.
                for (int index = 0; index < this._mdbConfig.AmountOfRows - 1; ++index)
                  displayText = displayText.Insert(this._mdbConfig.AmountOfCollumns * (index + 1) + index, "\n");
                string displayLines = "\n" + displayText;
                this.DisplayEvent?.Invoke(displayLines);
              }
              else if (response is MDBSessionCancelRequest)
                Task.Run<AppError>(() => this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress)));
              else if (response is MDBVendingApprovedResponse)
              {
                // Without IssueOfGoods in the configuration, goods count as issued. With it, a
                // missing handler gives null, which takes the failure branch just like a handler
                // returning false.
                bool? goodsIssued = new bool?(true);
                if (this._mdbConfig.IssueOfGoods)
                {
                  Func<bool> issueOfGoods = this.IssueOfGoodsEvent;
                  goodsIssued = issueOfGoods != null ? new bool?(issueOfGoods()) : new bool?();
                }
                Task.Run(() =>
                {
                  if (goodsIssued.GetValueOrDefault() == true & goodsIssued.HasValue)
                  {
                    this._ExecuteCommand(new MDBSetVandingStateCommand(this._mdbConfig.CashlessAddress, VandingState.VendingSuccess, this._selectedProduct));
                    this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress));
                  }
                  else
                  {
                    this._ExecuteCommand(new MDBSetVandingStateCommand(this._mdbConfig.CashlessAddress, VandingState.VendingFailure, 0));
                    this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress));
                    this.DisplayEvent?.Invoke(null);
                  }
                });
              }
              else if (response is MDBVendingDeniedResponse)
                Task.Run<AppError>(() => this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress)));
              else if (response is MDBEndSessionResponse)
              {
                // The session has ended, so the state goes back to AlwaysIdle or Enabled according
                // to feature bit 32.
                if ((this._negotiatedOptFeatures & 32) != 0)
                  this.MdbState = MdbState.AlwaysIdle;
                else
                  this.MdbState = MdbState.Enabled;
                this.DisplayEvent?.Invoke(null);
              }
              else if (!(response is MDBCancelledResponse))
              {
                if (response is MDBMalfunctionErrorResponse)
                {
                  this.MalfunctionEvent?.Invoke((response as MDBMalfunctionErrorResponse).ErrorCode);
                }
                else if (response is MDBCommandOutOfSequenseResponse)
                {
                  // After an out-of-sequence report the state returns to AlwaysIdle or Enabled by
                  // the same feature-bit-32 rule.
                  if ((this._negotiatedOptFeatures & 32) != 0)
                    this.MdbState = MdbState.AlwaysIdle;
                  else
                    this.MdbState = MdbState.Enabled;
                }
                else if (response is MDBRevalueApprovedResponse)
                  Task.Run<AppError>(() => this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress)));
                else if (response is MDBRevalueDeniedResponse)
                  Task.Run<AppError>(() => this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress)));
                else if (!(response is MDBRevalueLimitAmountResponse))
                {
                  if (response is MDBTimeDateRequest)
                    Task.Run<AppError>(() => this._ExecuteCommand(new MDBExpansionWriteDateTimeCommand(this._mdbConfig.CashlessAddress, DateTime.Now)));
                  else if (response is MDBFtlRequestToReceiveRequest)
                    Task.Run<AppError>(() => this._ExecuteCommand(new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0)));
                  else if (response is MDBFtlRetryDenyRequest)
                    this._xFtl.receiveActive = false;
                  else if (response is MDBFtlOkToSendResponse)
                  {
                    // Sending starts only if no send is running, no block has been sent yet and
                    // blocks are pending, as set up by _ExecuteCommand. Any other OK-to-send is
                    // refused.
                    if (!this._xFtl.sendActive && this._xFtl.NextExpectedBlockId == 0 && this._xFtl.NumBlocks > 0)
                      this._xFtl.sendActive = true;
                    else
                      Task.Run<AppError>(() => this._ExecuteCommand(new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0)));
                  }
                  else if (response is MDBFtlRequestToSendRequest)
                  {
                    MDBFtlRequestToSendRequest sendRequest = response as MDBFtlRequestToSendRequest;
                    if ((this._negotiatedOptFeatures & 1) != 0)
                    {
                      // A repeated request for the transfer already in progress resets the block
                      // counters but keeps the received data. A request for anything else starts a
                      // fresh receive with an empty buffer.
                      if (this._xFtl.receiveActive && sendRequest.DestinationAddress == this._xFtl.Dest && (sendRequest.SourceAddress == this._xFtl.Src && sendRequest.FileID == this._xFtl.FileId))
                      {
                        this._xFtl.NextExpectedBlockId = 0;
                        // For a receive, NumBlocks is decremented per received block, so reaching
                        // 0 below means the file is complete.
                        this._xFtl.NumBlocks = sendRequest.MaximumLength;
                        this._xFtl.Control = sendRequest.Control;
                      }
                      else
                      {
                        this._xFtl.receiveActive = true;
                        this._xFtl.RecDataBuf.Clear();
                        this._xFtl.NextExpectedBlockId = 0;
                        this._xFtl.Dest = sendRequest.DestinationAddress;
                        this._xFtl.Src = sendRequest.SourceAddress;
                        this._xFtl.FileId = sendRequest.FileID;
                        this._xFtl.NumBlocks = sendRequest.MaximumLength;
                        this._xFtl.Control = sendRequest.Control;
                      }
                      this._xFtl.PollCnt = 0;
                    }
                    else
                      Task.Run<AppError>(() => this._ExecuteCommand(new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0)));
                  }
                  else if (response is MDBFtlSendBlockResponse)
                  {
                    MDBFtlSendBlockResponse ftlSendBlockResponse = response as MDBFtlSendBlockResponse;
                    if (this._xFtl.receiveActive && this._xFtl.NumBlocks > 0)
                    {
                      this._xFtl.PollCnt = 0;
                      // The expected block is appended. A repeat of the previous block is ignored,
                      // since its number is expected minus 1. With 3 expected, block 2 is ignored
                      // and block 5 aborts the receive.
                      if (ftlSendBlockResponse.BlockNumber == this._xFtl.NextExpectedBlockId)
                      {
                        this._xFtl.RecDataBuf.AddRange(ftlSendBlockResponse.Data);
                        ++this._xFtl.NextExpectedBlockId;
                        --this._xFtl.NumBlocks;
                      }
                      else if (ftlSendBlockResponse.BlockNumber + 1 != this._xFtl.NextExpectedBlockId)
                      {
                        this._xFtl.receiveActive = false;
                        Task.Run<AppError>(() => this._ExecuteCommand(new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0)));
                      }
                    }
                    else
                      Task.Run<AppError>(() => this._ExecuteCommand(new MDBFtlRetryDenyCommand(this._mdbConfig.CashlessAddress, 0)));
                  }
                  else if (response is MDBDiagnosticResponse)
                  {
                    this.DisplayEvent?.Invoke(null);
                  }
                }
              }
              // The WaitOne(0) check prevents a second response from overwriting one that was
              // already delivered, before the waiter has reset the event.
              if (this._expectedResponse != null && !this._receiveEvent.WaitOne(0))
              {
                if (response.GetType() == this._expectedResponse)
                {
                  if (mdbCommand != null)
                    mdbCommand.MDBResponse = response;
                  this._expectedResponse = null;
                  this._receiveEvent.Set();
                }
                else if (response is MDBCommandOutOfSequenseResponse || response is MDBJustResetResponse)
                {
                  this._expectedResponse = null;
                  this._receiveEvent.Set();
                }
              }
            }
            // Control bit 2 together with zero remaining blocks completes a receive. File id 160
            // is decoded with the configured encoding and printed, with carriage returns turned
            // into newlines. File id 192 is traced as hex.
            if (this._xFtl.receiveActive && (this._xFtl.Control & 2) == 2 && this._xFtl.NumBlocks == 0)
            {
              if (this._xFtl.FileId == 160)
              {
                string printText = Encoding.GetEncoding(this._mdbConfig.Encoding).GetString(this._xFtl.RecDataBuf.ToArray(), 0, this._xFtl.RecDataBuf.Count);
                printText = printText.Replace('\r', '\n');
                this.PrintEvent?.Invoke(printText);
              }
              if (this._xFtl.FileId == 192)
              {
                this.TraceEvent?.Invoke("APDU Response FTL:\n");
                this.TraceEvent?.Invoke(QUALARA.Configuration.Util.ConvertToHexString(this._xFtl.RecDataBuf.ToArray()));
                this.TraceEvent?.Invoke("\n");
              }
              this._xFtl.receiveActive = false;
            }
          }
          // Skipping the interval after a block or an OK-to-send lets a transfer continue on the
          // next pass at once.
          if (!(response is MDBFtlSendBlockResponse) && !(request is MDBFtlOkToSendCommand))
            Task.Delay(this._mdbConfig.PollIntervalMs).Wait();
        }
      }
    }

    /// <summary>
    /// Returns APP_OK for a null command. Otherwise it publishes the command and waits up to 2000
    /// ms for the send and up to 180000 ms for the response, the latter extended by WaitForResponse
    /// during a receive. A diagnostic response with a nonzero code becomes an MDB_ERROR.
    /// </summary>
    private AppError _ExecuteCommand(IMDBCommand command)
    {
      lock (this)
      {
        // An APDU over 29 bytes is sent as a file of 31-byte blocks instead. With 70 bytes,
        // (70+30)/31 gives 3 blocks. Only the request-to-send command goes out here; the blocks
        // follow from PollHandler after the reader's OK-to-send.
        if (command is MDBExtensionSendAPDUCommand && (command as MDBExtensionSendAPDUCommand).APDU.Length > 29)
        {
          this._xFtl.sendActive = false;
          // The file id is 192 OR-ed with the reader device, and the control value 2 marks the
          // file as complete.
          this._xFtl.FileId = (byte) (192 | (command as MDBExtensionSendAPDUCommand).ReaderDevice);
          this._xFtl.Control = 2;
          this._xFtl.NumBlocks = (byte) (((command as MDBExtensionSendAPDUCommand).APDU.Length + 30) / 31);
          this._xFtl.SendDataBuf = (command as MDBExtensionSendAPDUCommand).APDU;
          this._xFtl.NextExpectedBlockId = 0;
          command = new MDBFtlRequestToSendCommand(this._mdbConfig.CashlessAddress, this._xFtl.FileId, this._xFtl.NumBlocks, this._xFtl.Control);
        }
        if (command == null)
          return AppError.APP_OK;
        if (command.IsWaitForSent())
          this.WaitSentInit();
        if (command.IsWaitForResponse() != null)
          this.WaitResponseInit(command.IsWaitForResponse());
        // Both waits are armed before publishing, because the poll loop may send the command and
        // get its response as soon as the lock is released.
        this._sendCommand = command;
      }
      // This wait happens outside the lock so the poll loop can take the lock and send.
      if (command.IsWaitForSent() && !this.WaitForSent(2000))
        return AppError.MDB_SEND_TIMEOUT;
      if (command.IsWaitForResponse() != null && !this.WaitForResponse(180000))
        return AppError.RECEIVE_TIMEOUT_ERROR;
      if (command.MDBResponse is MDBDiagnosticResponse)
      {
        MDBDiagnosticResponse responseMdbResponse = command.MDBResponse as MDBDiagnosticResponse;
        if (responseMdbResponse.ErrorCode != 0)
          return new MDBError(AppError.MDB_ERROR, "MDB error", responseMdbResponse.ErrorCode);
      }
      return AppError.APP_OK;
    }

    /// <summary>
    /// Bypasses the busy and Reset checks. In Vend it cancels the vend, in Idle it completes the
    /// session, and in any other state it sends a reset. It always returns APP_OK, whatever each
    /// command returned.
    /// </summary>
    public Task<AppError> CancelAsync()
    {
      return Task.Run<AppError>(() =>
      {
        if (this.MdbState == MdbState.Vend)
          this._ExecuteCommand(new MDBSetVandingStateCommand(this._mdbConfig.CashlessAddress, VandingState.VendingCancel, 0));
        else if (this.MdbState == MdbState.Idle)
          this._ExecuteCommand(new MDBSessionCompleteCommand(this._mdbConfig.CashlessAddress));
        else
          this._ExecuteCommand(new MDBResetCommand());
        return AppError.APP_OK;
      });
    }

    private void TraceEventHandler(string msg)
    {
      this.TraceEvent?.Invoke(msg);
    }

    /// <summary>
    /// Runs the setup sequence with each step gated on the previous result: config data, max/min
    /// prices at Level3, the expansion ID and feature enable for Level3 and above, Euro prices
    /// again, date/time, age verification and reader enable. The final state is Reset on any
    /// failure, otherwise AlwaysIdle or Enabled. The result is always also passed to
    /// InitializationCompleteEvent.
    /// </summary>
    private AppError Initialize()
    {
      this.NegotiatedReaderLevel = this._mdbConfig.ReaderLevelType;
      this.MdbState = MdbState.Initializing;
      // Cleared so that only the expansion ID response from this run supplies the features.
      this._negotiatedOptFeatures = 0U;
      AppError appError = this._ExecuteCommand(new MDBSetupConfigDataCommand(this._mdbConfig.CashlessAddress, this._mdbConfig.ReaderLevelType, this._mdbConfig.BatteryOperatedMode, this._mdbConfig.AmountOfRows, this._mdbConfig.AmountOfCollumns));
      if (appError == AppError.APP_OK)
        appError = this._ExecuteCommand(new MDBSetupMaxMinPricesCommand(this._mdbConfig.CashlessAddress, ReaderLevelType.Level3, this._mdbConfig.MinPriceValue, this._mdbConfig.MaxPriceValue, this._termDecPlacesCorrection, this._termScaleFactor, this._mdbConfig.BaseCurrency));
      if (appError == AppError.APP_OK && this.NegotiatedReaderLevel >= ReaderLevelType.Level3)
      {
        uint allowedOptFeatures = 0U;
        MDBExpansionRequestIdCommand requestIdCommand = new MDBExpansionRequestIdCommand(this._mdbConfig.CashlessAddress, this._mdbConfig.ManufacturerCode, this._mdbConfig.SerialNumber, this._mdbConfig.ModelNumber, 9729);
        appError = this._ExecuteCommand(requestIdCommand);
        if (appError == AppError.APP_OK)
        {
          // A manufacturer code that does not contain the literal checked here resets the reader
          // and ends initialization with MDB_DEVICE_NOT_FOUND.
          if (requestIdCommand.MDBResponse is MDBExpansionRequestIdResponse && !(requestIdCommand.MDBResponse as MDBExpansionRequestIdResponse).ManufactureCode.Contains("FEI"))
          {
            this._ExecuteCommand(new MDBResetCommand());
            this.MdbState = MdbState.Reset;
            this.InitializationCompleteEvent?.Invoke(AppError.MDB_DEVICE_NOT_FOUND);
            return AppError.MDB_DEVICE_NOT_FOUND;
          }
          if (this._mdbConfig.FTL)
            allowedOptFeatures |= 1U;
          if (this.NegotiatedReaderLevel == ReaderLevelType.Level3_Euro)
            allowedOptFeatures |= 2U;
          allowedOptFeatures |= 4U;
          if (this._mdbConfig.Refund)
            allowedOptFeatures |= 8U;
          if (this._mdbConfig.VendMode == VendModeType.AlwaysIdle)
            allowedOptFeatures |= 32U;
          // Keeps only features that both the reader offered and the configuration allows. For
          // example, reader 0x29 masked by allowed 0x0D gives 0x09.
          this._negotiatedOptFeatures &= allowedOptFeatures;
          if ((this._negotiatedOptFeatures & 2) == 0 && (this._negotiatedOptFeatures & 4) == 0 && this.NegotiatedReaderLevel == ReaderLevelType.Level3_Euro)
            this.NegotiatedReaderLevel = ReaderLevelType.Level3;
          this._mdbProtocol.SetReaderLevel(this.NegotiatedReaderLevel);
          if (this._negotiatedOptFeatures != 0U)
            appError = this._ExecuteCommand(new MDBExpansionEnableOptionCommand(this._mdbConfig.CashlessAddress, this._negotiatedOptFeatures));
        }
      }
      if (appError == AppError.APP_OK && this.NegotiatedReaderLevel == ReaderLevelType.Level3_Euro)
        appError = this._ExecuteCommand(new MDBSetupMaxMinPricesCommand(this._mdbConfig.CashlessAddress, this.NegotiatedReaderLevel, this._mdbConfig.MinPriceValue, this._mdbConfig.MaxPriceValue, this._termDecPlacesCorrection, this._termScaleFactor, this._mdbConfig.BaseCurrency));
      if (appError == AppError.APP_OK && this.NegotiatedReaderLevel >= ReaderLevelType.Level2)
        this._ExecuteCommand(new MDBExpansionWriteDateTimeCommand(this._mdbConfig.CashlessAddress, DateTime.Now));
      // Outside Level3_Euro, the currency from the reader's config data must equal the base
      // currency, or initialization fails with MDB_ERROR.
      if (this.NegotiatedReaderLevel != ReaderLevelType.Level3_Euro && this._cashlessCurrency != this._mdbConfig.BaseCurrency)
        appError = AppError.MDB_ERROR;
      // The age verification and date/time commands do not change appError, so only the reader
      // enable step can still fail here.
      if (appError == AppError.APP_OK)
        this._ExecuteCommand(new MDBExpansionSwitchOnOffAgeVerification(this._mdbConfig.AgeVerificationAge));
      if (appError == AppError.APP_OK)
        appError = this._ExecuteCommand(new MDBSetReaderStateCommand(ReaderState.ReaderEnable));
      if (appError != AppError.APP_OK)
        this.MdbState = MdbState.Reset;
      else if ((this._negotiatedOptFeatures & 32) != 0)
        this.MdbState = MdbState.AlwaysIdle;
      else
        this.MdbState = MdbState.Enabled;
      this.InitializationCompleteEvent?.Invoke(appError);
      return appError;
    }
  }
}
