/*
 * Builds the two-byte session-complete frame: the cashless address ORed with 0x03, then 0x04. The
 * sender waits for the frame to be sent but expects no typed response, and the trace is rebuilt on
 * each ToByteArray call.
 */
using System;
using System.Text;
using System.Collections.Generic;

using QUALARA.Error;
using QUALARA.Log;

using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;

namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBSessionCompleteCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x03;    
    private byte _cashlessAddr;
    private StringBuilder _trace;

    public MDBSessionCompleteCommand(byte cashlessAddr)    
    {
      _cashlessAddr = cashlessAddr;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " SESSION COMPLETE\n");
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

      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
      // Tag 0x03 is also used by the negative vend request; the second byte, 0x04 here, selects
      // the sub-command.
      payload.Add((byte)(_cashlessAddr | GetTag() ));
    
      payload.Add(0x04);
      // The trace reads payload[1] back, so the Add must come first.
      _trace.Append("SESSION COMPLETE: ").Append(payload[1].ToString("X2") + "\n");
      
      return payload.ToArray();
    }

    public bool IsWaitForSent()
    {
      return true;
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
