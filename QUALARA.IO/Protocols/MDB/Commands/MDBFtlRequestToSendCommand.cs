/*
 * Builds the 7-byte FTL request-to-send frame that announces a file transfer. The frame is the
 * address/command byte, 0xFE, the cashless address as destination, source 0x00, then the file ID,
 * maximum length and control bytes from the constructor. The trace is refilled on each ToByteArray
 * call. Whether a reply is awaited depends on the file ID: only 0xC0 makes IsWaitForResponse
 * return MDBExtensionSendAPDUResponse, and any other ID returns null.
 */
using System;
using System.Text;
using System.Collections.Generic;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse.CVEND;
using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;

using QUALARA.Error;
using QUALARA.Log;


namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBFtlRequestToSendCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;
    private byte _cashlessAddr;
    private StringBuilder _trace;
    private byte _fyleId;
    private byte _numBlocks;
    private byte _control;
    
    public MDBFtlRequestToSendCommand(byte cashlessAddr, byte fyleId, byte numBlocks, byte control)    
    {
      _cashlessAddr = cashlessAddr;
      _trace = new StringBuilder();
      _fyleId =  fyleId;
      _numBlocks = numBlocks;
      _control = control;
    }
 
    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION – FTL REQ TO SEND\n");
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

      payload.Add(0xfe);
      _trace.Append("REQ TO SEND: ").Append(payload[1].ToString("X2") + "\n");
  
      payload.Add(_cashlessAddr);
      _trace.Append("FTL Destination Address: ").Append(_cashlessAddr.ToString("X2") + "\n");

      payload.Add(0x0);
      // The source byte is read back from payload[3], so it must be added before this trace line.
      _trace.Append("FTL Source Address: ").Append(payload[3].ToString("X2") + "\n");

      payload.Add(_fyleId);
      _trace.Append("File ID: ").Append(_fyleId.ToString("X2") + "\n");

      payload.Add(_numBlocks);
      // _numBlocks is sent unchanged in the byte that the trace labels Maximum Length.
      _trace.Append("Maximum Length: ").Append(_numBlocks.ToString("X2") + "\n");

      payload.Add(_control);
      _trace.Append("Control: ").Append(_control.ToString("X2") + "\n");

      return payload.ToArray();
    }
 
    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      // This is an exact match on the file ID; any other ID leaves the sender with null and no
      // typed reply to wait for.
      if (_fyleId == 0xc0) // CVEND Command
      {
        return typeof(MDBExtensionSendAPDUResponse);
      }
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
