/*
 * Builds a fixed 10-byte diagnostics frame that asks the cashless device for its age-verification
 * status. The constructor fetches the configuration object once, and ToByteArray reads its
 * CashlessAddress on each call. ToByteArray also clears and refills the trace, which GetTrace
 * places after a header line. IsWaitForResponse names
 * MDBExpansionRequestAgeVerificationStatusResponse as the reply type the sender waits for.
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
  public class MDBExpansionRequestAgeVerificationStatusCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;    
    private MDBConfiguration _mdbConfig;
    private StringBuilder _trace;
    
    public MDBExpansionRequestAgeVerificationStatusCommand()    
    {
      _mdbConfig = AppConfig.getInstance().MDBConfiguration;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION - Diagnostics Request Age Verification Status (DRAVS)\n");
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
      // The first byte is the configured address ORed with 0x07, the expansion command.
      payload.Add((byte)(_mdbConfig.CashlessAddress | GetTag() ));

      _trace.Append("FF: " + "Diagnostics\n");
      payload.Add(0xFF);

      _trace.Append("06: " + "Age Verification Status\n");
      payload.Add(0x06);

      _trace.Append ("06: " + "Command Length\n");
      // The length byte is fixed at 0x06, which equals the bytes that follow it: one features byte
      // plus five ASCII bytes.
      payload.Add(0x06);

      _trace.Append ("00: " + ": Features");
      payload.Add(0x00);

      _trace.Append("4452415653: " + "'DRAVS' in ASCII\n");
      payload.Add(0x44);
      payload.Add(0x52);
      payload.Add(0x41);
      payload.Add(0x56);
      payload.Add(0x53);

      return payload.ToArray();
     }
    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      return typeof(MDBExpansionRequestAgeVerificationStatusResponse);
    } 

    // IMDBCommand
    public IMDBRequestResponse MDBResponse
    {
      get;
      set;
    }

    
  }
}
