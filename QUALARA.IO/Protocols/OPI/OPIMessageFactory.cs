/*
 * Turns a received OPI byte buffer into a command object by trying XmlSerializer for four
 * candidate types in a fixed order: device request, device response, service response, then card
 * service response. The first type that deserializes successfully wins. Exceptions from the first
 * three attempts are swallowed, and only the last attempt's exception is logged.
 */
using QUALARA.IO.Protocols.OPI.Commands;
using System;
using System.IO;
using System.Xml.Serialization;

namespace QUALARA.IO.Protocols.OPI
{
    public static class OPIMessageFactory
    {
        public static IOPICommand ParseCommand(byte[] command)
        {
            IOPICommand opiCommand=null;

            try
            {
                opiCommand = new XmlSerializer(typeof(OPIDeviceRequestCommand)).Deserialize(new MemoryStream(command)) as OPIDeviceRequestCommand;
            }
            catch(Exception)
            {

            }

            if (opiCommand == null)
            {
                try
                {
                    opiCommand = new XmlSerializer(typeof(OPIDeviceResponseCommand)).Deserialize(new MemoryStream(command)) as OPIDeviceResponseCommand;
                }
                catch(Exception)
                {

                }
            }

            if (opiCommand == null)
            {
                try
                {
                    opiCommand = new XmlSerializer(typeof(OPIServiceResponseCommand)).Deserialize(new MemoryStream(command)) as OPIServiceResponseCommand;
                }
                catch (Exception)
                {

                }
            }
            if (opiCommand == null)
            {
                try
                {
                    opiCommand = new XmlSerializer(typeof(OPICardServiceResponseCommand)).Deserialize(new MemoryStream(command)) as OPICardServiceResponseCommand;
                }
                catch (Exception e)
                {
                    Log.AppLog.Error(Log.LogEntriesEnums.AppStart, "", e.ToString());
                }
            }

            // Null when none of the four types could deserialize the buffer, so callers get a null
            // command rather than an exception.
            return opiCommand;
        }
    }
}
