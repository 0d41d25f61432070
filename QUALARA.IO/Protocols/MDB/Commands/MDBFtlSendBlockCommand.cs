/*
 * Builds one FTL send-block frame from a larger data buffer. The buffer is treated as 31-byte
 * blocks, and the frame carries the single block chosen by the block number given at construction.
 * The frame is the address/command byte, 0xFC, the cashless address as destination, the block
 * number, then up to 31 data bytes, so at most 35 bytes. IsWaitForSent returns false and no typed
 * response is named.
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
  public class MDBFtlSendBlockCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;
    private byte _cashlessAddr;
    private StringBuilder _trace;
    private byte _numBlock;
    private byte[] _sendData;

    public MDBFtlSendBlockCommand(byte cashlessAddr, byte numBlock, byte[] sendData)    
    {
      _cashlessAddr = cashlessAddr;
      _trace = new StringBuilder();
      _numBlock = numBlock;
      _sendData = sendData;
    }
 
    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION – FTL SEND BLOCK\n");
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

      payload.Add(0xfC);
      _trace.Append("SEND BLOCK: ").Append(payload[1].ToString("X2") + "\n");
  
      payload.Add(_cashlessAddr);
      _trace.Append("FTL Destination Address: ").Append(_cashlessAddr.ToString("X2") + "\n");

      payload.Add(_numBlock);
      _trace.Append("Block Number: ").Append(_numBlock.ToString("X2") + "\n");

      // if byte array is > 31 multiply by block
      byte[] dataBlock = new byte[ Math.Min(_sendData.Length - (31 * _numBlock), 31) ];
      Array.Copy( _sendData, 31 * _numBlock, dataBlock, 0, dataBlock.Length);
      payload.AddRange(dataBlock);

      // The trace lists only this block's bytes in hex, not the whole buffer.
      _trace.Append("Data: ").Append( QUALARA.Configuration.Util.ConvertToHexString(dataBlock) + "\n");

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
