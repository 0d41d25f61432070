/*
 * Builds the expansion frame that switches on optional features in the cashless device. The frame
 * is the address/command byte, sub-command 0x04, then the 32-bit feature mask with its most
 * significant byte first. ToByteArray clears and refills the trace on every call, so GetTrace
 * shows the field lines only after ToByteArray has run; before that it returns just the header
 * line. No typed response is awaited.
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
  public class MDBExpansionEnableOptionCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;    
    private byte _cashlessAddr;
    private uint _optionalFeatures;
    private StringBuilder _trace;
    
    public MDBExpansionEnableOptionCommand(byte cashlessAddr, uint optionalFeatures)    
    {
      _cashlessAddr = cashlessAddr;
      _optionalFeatures = optionalFeatures;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION – Enable Options\n");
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
      // The OR merges address and command into one byte: address 0x10 with tag 0x07 gives 0x17,
      // which works as long as the address keeps its low three bits clear.
      payload.Add((byte)(_cashlessAddr | GetTag() ));

      _trace.Append("OPTIONAL FEATURE BIT ENABLE: ").Append("04\n");
      payload.Add(0x04);

      // The mask is split high byte first, so features 0x00000021 go out as 00 00 00 21.
      payload.Add((byte)((_optionalFeatures >> 24) & 0xff));
      payload.Add((byte)((_optionalFeatures >> 16) & 0xff));
      payload.Add((byte)((_optionalFeatures >> 8) & 0xff));
      payload.Add((byte)((_optionalFeatures) & 0xff));

      _trace.Append("Optional Features: ").Append(_optionalFeatures.ToString("X8") + "\n");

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
