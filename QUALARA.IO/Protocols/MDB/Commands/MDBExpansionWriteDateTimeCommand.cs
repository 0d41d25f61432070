/*
 * Builds a 12-byte Write Time/Date frame from a DateTime. The frame is the address/command byte,
 * sub-command 0x03, six BCD bytes for the two-digit year, month, day, hour, minute and second,
 * then four bytes fixed at 0xFF. Unlike the list-based commands, it fills a preallocated array by
 * index. The trace is refilled on each ToByteArray call, and no typed response is awaited.
 */
using System;
using System.Text;

using QUALARA.Configuration.App;
using QUALARA.Configuration.App.Sections.MDB;

using QUALARA.Error;
using QUALARA.Log;


namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBExpansionWriteDateTimeCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x07;    
    private byte _cashlessAddr;
    private DateTime _dateTime;
    private StringBuilder _trace;
    
    public MDBExpansionWriteDateTimeCommand(byte cashlessAddr, DateTime dateTime)    
    {
      _cashlessAddr = cashlessAddr;
      _dateTime = dateTime;
      _trace = new StringBuilder();
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " EXPANSION - Write Time/Date File\n");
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
      byte[] payload = new byte[12];

      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
      payload[0] = (byte)(_cashlessAddr | GetTag() );

      payload[1] = 0x03;
      _trace.Append("WRITE TIME/DATE FILE: ").Append(payload[1].ToString("X2") + "\n");

      // Each field is packed as BCD, with the tens digit in the high nibble and the units in the
      // low nibble: hour 23 gives (2<<4)+3 = 0x23. The year keeps only its last two digits through
      // % 100.
      payload[2] = (byte)((_dateTime.Year % 100 / 10) << 4);
      payload[2] += (byte)(_dateTime.Year % 10);

      payload[3] = (byte)((_dateTime.Month / 10) << 4);
      payload[3] += (byte)(_dateTime.Month % 10);

      payload[4] = (byte)((_dateTime.Day / 10) << 4);
      payload[4] += (byte)(_dateTime.Day % 10);

      payload[5] = (byte)((_dateTime.Hour / 10) << 4);
      payload[5] += (byte)(_dateTime.Hour % 10);

      payload[6] = (byte)((_dateTime.Minute / 10) << 4);
      payload[6] += (byte)(_dateTime.Minute % 10);

      payload[7] = (byte)((_dateTime.Second / 10) << 4);
      payload[7] += (byte)(_dateTime.Second % 10);

      // The trace shows the DateTime in its default string form, not the BCD bytes that are
      // actually sent.
      _trace.Append("Time/Date: ").Append(_dateTime.ToString() + "\n");

      // Day of week, week number, summertime and holiday are all sent as 0xFF whatever the
      // DateTime holds.
      payload[8] = 0xff; // Day of Week
      _trace.Append("Day of Week: ").Append(payload[8].ToString("X2") + "\n");

      payload[9] = 0xff; // Week Number
      _trace.Append("Week Number: ").Append(payload[9].ToString("X2") + "\n");

      payload[10] = 0xff; // Summertime
      _trace.Append("Summertime: ").Append(payload[10].ToString("X2") + "\n");

      payload[11] = 0xff; // holiday
      _trace.Append("Holiday: ").Append(payload[11].ToString("X2") + "\n");


      return payload;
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
