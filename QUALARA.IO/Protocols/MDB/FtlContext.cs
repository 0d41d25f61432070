using System.Collections.Generic;

namespace QUALARA.IO.Protocols.MDB
{
  /// <summary>
  /// Zustand einer FTL-Dateiübertragung (MDB File Transport Layer) im MDBService.
  /// </summary>
  public class FtlContext
  {
    public bool receiveActive;
    public bool sendActive;
    public byte NumBlocks;
    public byte PollCnt;
    public byte NextExpectedBlockId;
    public byte Dest;
    public byte Src;
    public byte FileId;
    public byte Control;
    public byte[] SendDataBuf;
    public List<byte> RecDataBuf = new List<byte>();
  }
}
