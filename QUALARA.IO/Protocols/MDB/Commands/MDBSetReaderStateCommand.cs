/*
 * Builds the two-byte reader enable/disable/cancel frame: the configured cashless address ORed
 * with 0x04, then the ReaderState value cast to a byte. The trace names only the three states it
 * checks; any other value is still sent, just without a trace line. Only a cancel makes
 * IsWaitForResponse return MDBCancelledResponse, while enable and disable wait only for the frame
 * to be sent.
 */
using System;
using System.Text;
using System.Collections.Generic;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;

using QUALARA.Error;
using QUALARA.Log;


namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBSetReaderStateCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x04;
    private MDBConfiguration _mdbConfig;
    private ReaderState _state;
    private StringBuilder _trace;
    
    public MDBSetReaderStateCommand(ReaderState state)    
    {
      // The configuration object is fetched here, and its address is read on each ToByteArray
      // call.
      _mdbConfig = AppConfig.getInstance().MDBConfiguration;
      _state = state;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " READER - Enable/Disable/Cancel\n");
      sb.Append(_trace);
      return sb.ToString();
    }

    public Byte GetTag()
    {
      return Tag;
    }

    public Byte[] ToByteArray()
    {
      _trace.Clear();
      List<byte> payload = new List<byte>();

      _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");
      payload.Add((byte)(_mdbConfig.CashlessAddress | GetTag() ));

      // The enum's numeric value is the byte on the wire, so changing the ReaderState values
      // changes what is sent.
      payload.Add((byte)_state);
      if (_state == ReaderState.ReaderDisable)
      {
        _trace.Append("READER DISABLE: ").Append(((byte)_state).ToString("X2") + "\n");
      }
      else if (_state == ReaderState.ReaderEnable)
      {
        _trace.Append("READER ENABLE: ").Append(((byte)_state).ToString("X2") + "\n");
      }
      else if (_state == ReaderState.ReaderCancel)
      {
        _trace.Append("READER CANCEL: ").Append(((byte)_state).ToString("X2") + "\n");
      }
      return payload.ToArray();
    }
    
    
    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      if (_state == ReaderState.ReaderCancel)    
        return typeof(MDBCancelledResponse);
      return null;
    } 

    // IMDBCommand
    public IMDBRequestResponse MDBResponse
    {
      get;
      set;
    }

    
  }
}
