/*
 * Builds the one-byte poll frame, which is the cashless address ORed with 0x02: address 0x10 gives
 * 0x12. IsWaitForSent returns false and IsWaitForResponse returns null. The sender is therefore
 * neither told to wait for transmission nor given a reply type. The trace holds only the address
 * line.
 */
using System;
using System.Text;
using System.Collections.Generic;

using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;

using QUALARA.Error;
using QUALARA.Log;


namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBPollCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x02;    
    private byte _cashlessAddr;
    private StringBuilder _trace;
    public MDBPollCommand(byte cashlessAddr)    
    {
      _cashlessAddr = cashlessAddr;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " Poll\n");
      sb.Append(_trace);

      return sb.ToString();
    }

    public Byte GetTag()
    {
      return Tag;
    }

    public Byte[] ToByteArray()
    {
      // The trace is cleared first, so each call leaves exactly one address line.
      _trace.Clear();
      List<byte> payload = new List<byte>();
  
      payload.Add((byte)(_cashlessAddr | GetTag() ));
      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");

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
