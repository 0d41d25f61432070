/*
 * Encodes the Request ID expansion frame, which reports this side's identity to the cashless
 * device in a fixed 31-byte layout. The layout is the address/command byte, sub-command 0x00, a
 * 3-byte manufacturer code, a 12-byte serial number, a 12-byte model number and a 2-byte software
 * version. Each string is UTF-8 encoded, then padded or cut to fit its field by overwriting filler
 * bytes already placed at fixed list indices. The trace is rebuilt on every ToByteArray call, and
 * the sender waits for an MDBExpansionRequestIdResponse.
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
  public class MDBExpansionRequestIdCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;    
    private byte _cashlessAddr;
    private string _manufacturerCode;
    private string _serialNumber;
    private string _modelNumber;
    private ushort _swVersion;
    private StringBuilder _trace;
    
    public MDBExpansionRequestIdCommand(byte cashlessAddr, string manufacturerCode,
      string serialNumber, string modelNumber, ushort swVersion)    
    {
      _cashlessAddr = cashlessAddr;
      _manufacturerCode = manufacturerCode;
      _serialNumber = serialNumber;
      _modelNumber = modelNumber;
      _swVersion = swVersion;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION - Request ID\n");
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
      byte[] mbCodeArr = Encoding.UTF8.GetBytes(_manufacturerCode);
      byte[] serNoArr = Encoding.UTF8.GetBytes(_serialNumber);
      byte[] modelNo = Encoding.UTF8.GetBytes(_modelNumber);

      List<byte> payload = new List<byte>();

      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
      payload.Add((byte)(_cashlessAddr | GetTag() ));

      _trace.Append("REQUEST ID: ").Append("00\n");
      payload.Add(0x00);

      //mfc code, 3 chars spaces
      for (int i = 2; i < 5; i++)
        payload.Add(0x20);
      // This overwrites the spaces starting at index 2, so a code longer than 3 bytes is cut:
      // "ABCD" becomes A B C.
      for (int i = 0; i < mbCodeArr.Length && i < 3; i++)
        payload[2+i] = mbCodeArr[i];

      // serial number, 12 chars zeros before
      for (int i = 5; i < 5 + 12; i++)
        payload.Add(0x30);
      // The serial is right-aligned behind '0' fillers. For example, "123" gives n=3, lands at
      // indices 14 to 16 and is preceded by nine zeros. A serial longer than 12 bytes keeps only
      // its first 12.
      int n = Math.Min(serNoArr.Length, 12);
      for (int i = n-1; i >= 0; i--)
        payload[5 + 12 - n + i] = serNoArr[i];

      //model number, 12 spaces
      for (int i = 17; i < 17 + 12; i++)
        payload.Add(0x20);
      // The model number is left-aligned over the spaces at indices 17 to 28 and is cut at 12
      // bytes.
      for (int i = 0; i < modelNo.Length && i < 12; i++)
        payload[17+i] = modelNo[i];

      // software version
      payload.Add((byte)(_swVersion >> 8));
      // The version is written high byte first: 0x0102 gives 01 at index 29 and 02 at index 30.
      payload.Add((byte)(_swVersion & 0xff));

      _trace.Append("Manufacturer Code: ").Append(_manufacturerCode + "\n");
      _trace.Append("Serial Number: ").Append(_serialNumber + "\n");
      _trace.Append("Model Number: ").Append(_modelNumber + "\n");
      _trace.Append("Software Version: ").Append(_swVersion.ToString("X4") + "\n");

      return payload.ToArray();
    }
    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      return typeof(MDBExpansionRequestIdResponse);
    } 

    // IMDBCommand
    public IMDBRequestResponse MDBResponse
    {
      get;
      set;
    }

    
  }
}
