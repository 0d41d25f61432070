/*
 * Builds the 4-byte FTL OK-to-send frame: the address/command byte, 0xFD, the cashless address as
 * FTL destination and 0x00 as source. IsWaitForSent returns false, so the sender is not told to
 * wait for transmission, and no typed response is named. The trace is rebuilt on each ToByteArray
 * call.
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
  public class MDBFtlOkToSendCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;
    private byte _cashlessAddr;
    private StringBuilder _trace;

    public MDBFtlOkToSendCommand(byte cashlessAddr)    
    {
      _cashlessAddr = cashlessAddr;
      _trace = new StringBuilder();
    }
 
    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION – FTL OK TO SEND\n");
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

      payload.Add((byte)(_cashlessAddr | GetTag() ));
      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");

      payload.Add(0xfD);
      // The trace reads back payload[1] here and payload[3] later, so each Add must run before its
      // trace line.
      _trace.Append("OK TO SEND: ").Append(payload[1].ToString("X2") + "\n");
  
      payload.Add(_cashlessAddr);
      _trace.Append("FTL Destination Address: ").Append(_cashlessAddr.ToString("X2") + "\n");

      payload.Add(0x00);
      _trace.Append("FTL Source Address: ").Append(payload[3].ToString("X2") + "\n");


      return payload.ToArray();
    }
 
    public bool IsWaitForSent()
    {
      return false;
    }

    public Type IsWaitForResponse()
    {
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
