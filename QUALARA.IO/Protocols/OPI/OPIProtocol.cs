/*
 * Exchanges OPI messages over a data stream, each framed by a 4-byte big-endian length prefix.
 * ReadCommand reads the prefix, checks the length, reads that many body bytes, logs and traces the
 * decoded text, and passes the raw bytes to OPIMessageFactory.ParseCommand. SendCommand turns a
 * command into bytes, either by XML serialization or from an OPIUserCommand's raw text. It then
 * logs them and sends the prefix and body in one call. Both directions use the text encoding named
 * in the app configuration.
 */
using QUALARA.Error;
using QUALARA.Configuration.App;
using System;
using System.Linq;
using System.Text;
using QUALARA.Configuration.App.Sections.OPI;
using QUALARA.Log;
using QUALARA.IO.Protocols.OPI.Commands;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using QUALARA.IO.Connections;

namespace QUALARA.IO.Protocols.OPI
{
    public class OPIProtocol : IOPIProtocol
    {
        /// <summary>
        /// Receives the same timestamped text that goes to the debug log, for both sent and
        /// received messages.
        /// </summary>
        public event Action<string> TraceEvent;

        // largest message length accepted from the 4-byte header; OPI messages are a few KB
        private const int MaxMessageLength = 1024 * 1024;

        private readonly IDataStream _dataStream;
        private readonly OPIConfiguration _opiConfig;


        public OPIProtocol(IDataStream iDataStream)
        {
            _dataStream = iDataStream;
            // The configuration object is kept from construction, but its Encoding name is
            // resolved on every send and receive.
            _opiConfig = AppConfig.getInstance().OPIConfiguration;
        }



        /// <summary>
        /// opiCommand is set only when both the header and the body reads succeed. Otherwise it
        /// stays null and the stream error or OPI_WRONG_COMMAND is returned. timeoutMs governs only
        /// the wait for the header.
        /// </summary>
        public AppError ReadCommand(out IOPICommand opiCommand, int timeoutMs = 0)
        {
            string methodName = "OPIProtocol::ReadCommand ";
            StringBuilder strBuilder = new StringBuilder();
            opiCommand = null;
            byte[] opiReceiveHeaderBuffer = new byte[4];
            int opiReceiveHeaderBufferLen = opiReceiveHeaderBuffer.Length;

            AppError appErr = _dataStream.Receive(opiReceiveHeaderBuffer,
                                                  0,
                                                  ref opiReceiveHeaderBufferLen,
                                                  timeoutMs);

            if (appErr == AppError.APP_OK)
            {
                // Each byte is promoted to int before shifting, so bytes 00 00 01 2C give 300. A
                // first byte of 0x80 or more gives a negative value, which the check below
                // rejects.
                opiReceiveHeaderBufferLen = (opiReceiveHeaderBuffer[0] << 24)
                                          | (opiReceiveHeaderBuffer[1] << 16)
                                          | (opiReceiveHeaderBuffer[2] << 8)
                                          | (opiReceiveHeaderBuffer[3] << 0);

                // Rejects bad lengths before allocating, so a corrupt header cannot force a huge
                // buffer. A zero length passes and yields an empty body.
                if (opiReceiveHeaderBufferLen < 0 || opiReceiveHeaderBufferLen > MaxMessageLength)
                {
                    return AppError.OPI_WRONG_COMMAND;
                }

                byte[] opiReceiveDataBuffer = new byte[opiReceiveHeaderBufferLen];

                // The body wait uses a fixed 500 ms rather than timeoutMs, because the header has
                // already arrived.
                appErr = _dataStream.Receive(opiReceiveDataBuffer,
                                             0,
                                             ref opiReceiveHeaderBufferLen,
                                             500);

                if (appErr == AppError.APP_OK)
                {
                    // The decoded string is used only for logging and tracing; the parser receives
                    // the raw bytes.
                    string opiString = Encoding.GetEncoding(_opiConfig.Encoding).GetString(opiReceiveDataBuffer, 0, opiReceiveDataBuffer.Length);
                    strBuilder.Append("\n\nReceive (")
                              .Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                              .Append("):\n");
                    strBuilder.Append(opiString)
                              .Append("\n");
                    AppLog.Debug(LogEntriesEnums.RequestFiscal, methodName, strBuilder.ToString());
                    TraceEvent?.Invoke(strBuilder.ToString());

                    opiCommand = OPIMessageFactory.ParseCommand(opiReceiveDataBuffer);
                }
            }

            return appErr;
        }

        public AppError SendCommand(IOPICommand opiCommand)
        {
            string methodName = "OPIProtocol::SendCommand ";
            byte[] opiSendCommandBuffer = null;
            string opiString = "";
            // Every command except OPIUserCommand goes through the XmlSerializer for its runtime
            // type.
            if (!(opiCommand is OPIUserCommand))
            {
                var serializer = new XmlSerializer(opiCommand.GetType());
                // Setting the writer's Encoding from the same configuration keeps the sent bytes
                // consistent with the decoding the logging uses.
                XmlWriterSettings writerSettings = new XmlWriterSettings
                {
                    Indent = true,
                    Encoding = Encoding.GetEncoding(_opiConfig.Encoding)
                };
                MemoryStream memStream = new MemoryStream();

                using (var writer = XmlWriter.Create(memStream, writerSettings))
                {
                    serializer.Serialize(writer, opiCommand);

                    opiSendCommandBuffer = memStream.ToArray();
                    opiString = Encoding.GetEncoding(_opiConfig.Encoding).GetString(opiSendCommandBuffer, 0, opiSendCommandBuffer.Length);
                }
            }
            else
            {
                // OPIUserCommand text is sent exactly as given, with no XML wrapping, in the
                // configured encoding.
                opiString = (opiCommand as OPIUserCommand).Content;
                opiSendCommandBuffer= Encoding.GetEncoding(_opiConfig.Encoding).GetBytes(opiString);
            }


            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("\n\nSend (")
                      .Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"))
                      .Append("):\n");
            strBuilder.Append(opiString)
                      .Append("\n");
            AppLog.Debug(LogEntriesEnums.RequestFiscal, methodName, strBuilder.ToString());
            TraceEvent?.Invoke(strBuilder.ToString());

            // The header is written big-endian to mirror ReadCommand, so a 300-byte body gets 00
            // 00 01 2C.
            byte[] opiSendHeaderBuffer =new byte[]
            {
                (byte)((opiSendCommandBuffer.Length >> 24) & 0xFF),
                (byte)((opiSendCommandBuffer.Length >> 16) & 0xFF),
                (byte)((opiSendCommandBuffer.Length >> 8) & 0xFF),
                (byte)((opiSendCommandBuffer.Length >> 0) & 0xFF)
            };

            // The header and body are joined so they go out in a single Send call.
            byte[] opiCommandBuffer = new byte[opiSendHeaderBuffer.Length + opiSendCommandBuffer.Length];
            Array.Copy(opiSendHeaderBuffer, opiCommandBuffer, opiSendHeaderBuffer.Length);
            Array.Copy(opiSendCommandBuffer, 0, opiCommandBuffer, 4, opiSendCommandBuffer.Length);

            return _dataStream.Send(opiCommandBuffer, 0, opiCommandBuffer.Length);
        }

        /// <summary>
        /// Discarding pending input is left entirely to the underlying stream.
        /// </summary>
        public AppError ClearInputBuffer()
        {
            return _dataStream.ClearInputBuffer();
        }
    }
}
