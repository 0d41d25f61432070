/*
 * Lets a hand-written hex string be sent as a raw frame. Parse strips // comments, converts the
 * remaining text to bytes and stores them. ToByteArray then returns that stored array with no
 * address or tag added. Before any successful Parse, ToByteArray returns null.
 */
using System;
using System.Text;
using System.Collections.Generic;

using QUALARA.Error;
using QUALARA.Log;

using System.IO;

namespace QUALARA.IO.Protocols.MDB.Commands
{
  public class MDBUserRequestCommand : IMDBCommand
  {
    private static readonly byte Tag = 0x00;    

    private byte[] _commandArray;

    public MDBUserRequestCommand()
    {
    }

    public AppError Parse(string command)
    {
      try
      {
        command = RemoveComments(command); 

        _commandArray = QUALARA.Configuration.Util.ConvertHexStringToByteArray(command);

      }
      catch (Exception)
      {
        // Any exception from stripping or conversion becomes MDB_FORMAT_ERROR, and any array from
        // an earlier successful Parse stays in place.
        return AppError.MDB_FORMAT_ERROR;
      }

      return AppError.APP_OK;
    }

    public string GetTrace()
    {
      StringBuilder sb = new StringBuilder();
      
      sb.Append("User Request\n");

      return sb.ToString();
    }

    public Byte GetTag()
    {
      return Tag;
    }

    public Byte[] ToByteArray()
    {
      return _commandArray;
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

    private string RemoveComments(string command)
    {
      StringBuilder sb = new StringBuilder(); ;
      
      StringReader sr = new StringReader(command);
      {
        String line;
        while ((line = sr.ReadLine() ) != null )
        {
          if (line.Contains("//"))
          {
            line = line.Remove(line.IndexOf("//"));
          }
          // Lines are joined with no separator, so "10 // reset" followed by "12" becomes "10 12".
          sb.Append(line);
        }
      }

      return sb.ToString();
    }
    
  }
}
