/*
 * Builds the six-byte setup frame that sends the controller's configuration data to a cashless
 * device: feature level, display columns and rows, and display information. The constructor stores
 * the values and sets DisplayInfo to 1. The three public byte properties can be changed afterwards
 * and are read at each ToByteArray call. ToByteArray rebuilds both the frame and the trace, so
 * GetTrace lists field values only after encoding. IsWaitForResponse names the reader config data
 * reply as the one to await.
 */
using QUALARA.IO.Protocols.MDB.Commands.RequestResponse;
using QUALARA.Configuration.App.Sections.MDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QUALARA.IO.Protocols.MDB.Commands
{
    #region MDBSetupConfigDataCommand

    public class MDBSetupConfigDataCommand : IMDBCommand
    {

        #region properties

        #region private

        private byte _cashlessAddr;
        private ReaderLevelType _readerLevel;
        private bool _batteryOperatedMode;
        private StringBuilder _trace;

        #endregion

        #endregion

        #region constructor

        public MDBSetupConfigDataCommand(byte cashlessAddr, ReaderLevelType readerLevel, bool batteryOperatedMode,
                                         byte amountOfRows, byte amountOfCollumns)
        {
            _cashlessAddr = cashlessAddr;
            _readerLevel = readerLevel;
            _batteryOperatedMode = batteryOperatedMode;

            AmountOfRows = amountOfRows;
            AmountOfCollumns = amountOfCollumns;
            DisplayInfo = 1;

            _trace = new StringBuilder();
        }

        #endregion

        #region methods

        public string GetTrace()
        {
            var retval = new StringBuilder();

            retval.Append(GetTag().ToString("X2")).Append(" SETUP\n");

            retval.Append(_trace);

            return retval.ToString();
        }

        public byte GetTag()
        {
            return MDBSetupConfigDataCommand.Tag;
        }

        public byte[] ToByteArray()
        {
            // Cleared so that each encoding leaves only its own lines in the trace.
            _trace.Clear();
            var retval = new List<byte>();

            _trace.Append("Cashless Address: " + _cashlessAddr.ToString("X2") + "\n");
            // First byte merges address and tag by OR, e.g. 0x10 | 0x01 = 0x11. The next byte,
            // 0x00, marks the config data subcommand.
            retval.Add((byte) (_cashlessAddr | GetTag()));
            _trace.Append("00 Config Data\n");
            retval.Add(0x00);

            // Maps the reader level to a feature level byte: Level1 gives 0x02, Level2 and
            // Level2Plus give 0x03, and any other value gives 0x01.
            switch (_readerLevel)
            {
                case ReaderLevelType.Level1:
                    retval.Add(0x02);
                    break;
                case ReaderLevelType.Level2:
                case ReaderLevelType.Level2Plus:
                    retval.Add(0x03);
                    break;
                default:
                    retval.Add(0x01);
                    break;
            }

            if (_batteryOperatedMode)
            {
                // Index 2 is the feature level byte just added. Battery mode sets its top bit, so
                // Level2 with battery mode gives 0x83.
                retval[2] = (byte) (retval[2] | 0x80);
            }

            _trace.Append("VMC Feature Level: ").Append(retval[2].ToString("X2")).Append("\n");
            _trace.Append("Columns on Display: ").Append(AmountOfCollumns.ToString("X2")).Append("\n");
            _trace.Append("Rows on Display: ").Append(AmountOfRows.ToString("X2")).Append("\n");
            _trace.Append("Display Information: ").Append(DisplayInfo.ToString("X2")).Append("\n");

            // On the wire the order is columns, rows, then display information, while the
            // constructor takes rows before columns.
            retval.Add(AmountOfCollumns);
            retval.Add(AmountOfRows);
            retval.Add(DisplayInfo);

            return retval.ToArray();
        }

        public bool IsWaitForSent()
        {
            return true;
        }

        public Type IsWaitForResponse()
        {
            return typeof (MDBReaderConfigDataResponse);
        }

        #region properties

        #region public

        public IMDBRequestResponse MDBResponse { get; set; }

        public byte AmountOfRows { get; set; }

        public byte AmountOfCollumns { get; set; }

        public byte DisplayInfo { get; set; }

        #endregion

        #endregion
        #endregion

        /// <summary>
        /// Same tag value as the max/min prices setup command; the subcommand byte that follows
        /// (0x00 here) tells the two apart.
        /// </summary>
        private static readonly byte Tag = 0x01;

    }
    #endregion
}
