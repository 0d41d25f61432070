/*
 * Builds a negative vend request from a price given with a decimal exponent and a scale factor.
 * ToByteArray first normalises the price into scaled integer units, then writes the price and the
 * 16-bit item number. The price is 32-bit for level 3 readers and 16-bit for any other level. The
 * normalised values are written back into the fields, so a second ToByteArray call yields the same
 * bytes. The sender waits for MDBEndSessionResponse.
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
  public class MDBNegVendingRequestCommand : IMDBCommand
  {
     private static readonly byte Tag = 0x03;
    private byte _cashlessAddr;
    private ReaderLevelType _readerLevel;
    private uint _itemPrice;
    private Int32 _decimalPlaces;
    private uint _scaleFactor;
    private ushort _itemNumber;
    private StringBuilder _trace;

    public MDBNegVendingRequestCommand(byte cashlessAddr, ReaderLevelType readerLevel,
      uint itemPrice, Int32 decimalPlaces, uint scaleFactor, ushort itemNumber)    
    {
      _cashlessAddr = cashlessAddr;
      _readerLevel = readerLevel;
      _itemPrice = itemPrice;
      _decimalPlaces = decimalPlaces;
      _scaleFactor = scaleFactor;
      _itemNumber = itemNumber;
      _trace = new StringBuilder();

    }
 
    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();

      sb.Append(GetTag().ToString("X2") + " VEND - Request\n");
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

      // Negative decimal places drop digits through integer division: price 155 with -1 becomes
      // 15.
      while (_decimalPlaces < 0)
      {
        _itemPrice = _itemPrice / 10;
        _decimalPlaces++;
      }

      // Positive decimal places append zeros: price 150 with 2 becomes 15000.
      while (_decimalPlaces > 0)
      {
        _itemPrice = _itemPrice * 10;
        _decimalPlaces--;
      }

      // A scale factor of 0 is treated as 1, so the division below never divides by zero. For
      // example, 15000 with factor 10 becomes 1500.
      if ( _scaleFactor == 0)
        _scaleFactor = 1;

      _itemPrice = _itemPrice / _scaleFactor;
      // Decimal places are now 0 and the scale factor is reset to 1, so a repeated call leaves the
      // price unchanged.
      _scaleFactor = 1;

      _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
      payload.Add((byte)(_cashlessAddr | GetTag() ));

      payload.Add(0x06);
      _trace.Append("Neg.Vend Request: ").Append(payload[1].ToString("X2") + "\n");

      // price will be 32 bits or 16 bits depending on reader level
      if ( _readerLevel == ReaderLevelType.LEVEL_3)
      {
        payload.Add((byte)( (_itemPrice >> 24) & 0xff));
        payload.Add((byte)((_itemPrice >> 16) & 0xff));
        payload.Add((byte)((_itemPrice >> 8) & 0xff));
        payload.Add((byte)( _itemPrice & 0xff));
        payload.Add((byte)( _itemNumber >> 8));
        payload.Add((byte)( _itemNumber & 0xff));
        _trace.Append("Item Price: ").Append(_itemPrice.ToString("X8") + "(" + _itemPrice.ToString() + ")\n");
        _trace.Append("Item Number: ").Append(_itemNumber.ToString("X4")+ "\n");
      }
      else
      {
        // Below level 3 only the low 16 bits are kept: 70000 becomes 70000 % 65536 = 4464, sent as
        // 11 70.
        _itemPrice = _itemPrice % 65536;
        payload.Add((byte)( _itemPrice>>8));
        payload.Add((byte)( _itemPrice & 0xff));
        payload.Add((byte)( _itemNumber>>8));
        payload.Add((byte)( _itemNumber & 0xff));
        _trace.Append("Item Price: ").Append(_itemPrice.ToString("X4") + "(" + _itemPrice.ToString() + ")\n");
        _trace.Append("Item Number: ").Append(_itemNumber.ToString("X4") + "\n");
      }

      return payload.ToArray();
    }

    public bool IsWaitForSent()
    {
      return true;
    }

    public Type IsWaitForResponse()
    {
      return typeof(MDBEndSessionResponse);
    }

    // IMDBCommand
    public IMDBRequestResponse MDBResponse
    {
      get;set;
    }  
  }
}
