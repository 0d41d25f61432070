/*
 * Builds the one-byte reset frame from the configured cashless address. The sender waits until the
 * frame is sent and then for an MDBJustResetResponse. The configuration object is fetched in the
 * constructor, and its address is read on each ToByteArray call.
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
  public class MDBResetCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x00;    
    private MDBConfiguration _mdbConfig;
    private StringBuilder _trace;
        
    public MDBResetCommand()    
    {
      _mdbConfig = AppConfig.getInstance().MDBConfiguration;
      _trace = new StringBuilder();
    }
 
    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " Reset\n");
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

      // With tag 0x00 the OR leaves the address unchanged, so the frame byte equals the configured
      // address, for example 0x10.
      payload.Add((byte)(_mdbConfig.CashlessAddress | GetTag() ));
      _trace.Append("Cashless Address: " + _mdbConfig.CashlessAddress.ToString("X2") + "\n");

      return payload.ToArray();
     }
    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      return typeof(MDBJustResetResponse);
    } 

    // IMDBCommand
    public IMDBRequestResponse MDBResponse
    {
      get;
      set;
    }

    
  }
}
