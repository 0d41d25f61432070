/*
 * Builds a fixed 10-byte diagnostics frame that switches age verification in the cashless device
 * on or off, carrying the age byte passed to the constructor. Its layout matches the
 * age-verification status request, with three differences: sub-command 0x05, the age in place of
 * the features byte, and a different last ASCII byte. The address comes from the configuration
 * object fetched in the constructor and is read on each ToByteArray call. No typed response is
 * awaited.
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
  public class MDBExpansionSwitchOnOffAgeVerification : IMDBCommand
  {
    private static readonly byte Tag = 0x07;
    private MDBConfiguration _mdbConfig;
    private StringBuilder _trace;
    private byte _age;
    
    public MDBExpansionSwitchOnOffAgeVerification(byte age)    
    {
      _mdbConfig = AppConfig.getInstance().MDBConfiguration;
      _age = age;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION - Diagnostics Request Age Verification On/Off (DRAVP)\n");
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

      _trace.Append("FF: " + "Diagnostics\n");
      payload.Add(0xFF);

      _trace.Append ("05: " + "Age Verification on/off\n");
      payload.Add(0x05);

      _trace.Append ("06: " + "Command Length\n");
      payload.Add(0x06);

      _trace.Append(_age.ToString("X2"))
            .Append(": " + "Age (" + _age.ToString() + ")\n");
      // The age goes out as one raw binary byte, so age 18 is traced as "12: Age (18)" and sent as
      // 0x12.
      payload.Add(_age);

      _trace.Append("4452415650: " + "'DRAVP' in ASCII\n");
      payload.Add(0x44);
      payload.Add(0x52);
      payload.Add(0x41);
      payload.Add(0x56);
      payload.Add(0x50);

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
