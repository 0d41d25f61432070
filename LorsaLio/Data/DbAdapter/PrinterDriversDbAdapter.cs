/*
 * Maps rows of the settings.tbl_printers table to PrinterDriver objects and back, using the query
 * and write helpers inherited from BaseDbAdapter. Each read method opens its own MySqlConnection
 * from Constants.MySqlConnection and stores it in the inherited Connection property. It then runs
 * a parameterized SELECT through RawQueryCommand and turns each row into a PrinterDriver with
 * GetPrinterDriverFromResult. Insert, update and delete build their column set with
 * GetContentValuesFromPrinterDriver and pass it to the inherited InsertAsync, UpdateAsync and
 * DeleteAsync, returning 0 for any exception. Printer command byte sequences are stored as text
 * joined by Constants.DatabaseListSeparator, and reading and writing must use that same separator
 * for a value to survive a round trip.
 */
using LorsaLio.Data;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using LorsaLio.Utility;
using IxnoNo;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class PrinterDriversDbAdapter : BaseDbAdapter
    {
        /// <summary>
        /// Table name passed to the base constructor and to the inherited write helpers; the SELECT
        /// texts below spell the same name out literally, so renaming the table means changing
        /// both.
        /// </summary>
        private const string DbTableName = "settings.tbl_printers";

        public PrinterDriversDbAdapter(string connectionString) : base(connectionString, DbTableName)
        {

        }

        /// <summary>
        /// Returns the printer with the given ID, or null when the query yields no reader or no
        /// row; the id is turned into a string to fill the single ? placeholder.
        /// </summary>
        public async Task<PrinterDriver> GetPrinterDriverById( int printerDriverId)
        {
            // The new connection is stored in the inherited Connection property before
            // RawQueryCommand is called, and the using block disposes it when the method leaves,
            // including on the early null return.
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                // State 0 is ConnectionState.Closed, so Open runs synchronously only when the
                // connection isn't open yet, which is always the case for a newly created one.
                if(Connection.State==0)Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers where ID=?", new[] { printerDriverId+"" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    // Only the first matching row is mapped; if several rows share the ID, the
                    // rest are ignored.
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetPrinterDriverFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Looks a printer up by its exact tpPrinterName and maps only the first matching row, so
        /// with duplicate names the result depends on the row order the database returns.
        /// Concatenating with an empty string sends a null name as an empty string instead of a
        /// null argument.
        /// </summary>
        public async Task<PrinterDriver> GetPrinterDriverByName(string printerDriverName)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0) Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers where tpPrinterName=?", new[] { printerDriverName+"" }))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }
                    return GetPrinterDriverFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns every printer ordered by ascending ID; an empty table or a null reader yields an
        /// empty list, never null.
        /// </summary>
        public async Task<List<PrinterDriver>> GetAllPrinterDrivers()
        {
            var printerDriverList = new List<PrinterDriver>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == 0) Connection.Open();
                using (var command = RawQueryCommand("SELECT * FROM settings.tbl_printers order by ID asc", null))
                {
                    var reader = await command.ExecuteReaderAsync();
                    if (reader == null)
                    {
                        return printerDriverList;
                    }
                    while (await reader.ReadAsync())
                    {
                        var printerDriverItem = GetPrinterDriverFromResult(reader);
                        if (printerDriverItem != null)
                        {
                            printerDriverList.Add(printerDriverItem);
                        }
                    }
                }
            }
            return printerDriverList;
        }

        /// <summary>
        /// Writes the printer's columns through InsertAsync without an ID column, so the ID isn't
        /// chosen here. Any exception, including one caused by a null printerDriver, is swallowed
        /// and reported as 0, which callers can't tell apart from a 0 returned by InsertAsync
        /// itself.
        /// </summary>
        public async Task<long> InsertPrinterDriver(PrinterDriver printerDriver)
        {
            try
            {
                ContentValues values = GetContentValuesFromPrinterDriver(printerDriver);
                return await InsertAsync(DbTableName, values);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes by the printer's ID only; the object's other fields play no part. A null
        /// argument throws inside the try and yields 0.
        /// </summary>
        public async Task<long> DeletePrinterDriver(PrinterDriver printerDriver)
        {
            try
            {
                return await DeleteAsync(DbTableName, "ID=?", new[] { "" + printerDriver.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public async Task<long> DeleteAllPrinterDrivers()
        {
            try
            {
                // No condition and no arguments are passed, so the base DeleteAsync receives no
                // row filter for the table.
                return await DeleteAsync(DbTableName, null, null);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Rewrites every mapped column of the row whose ID equals printerDriver.Id, including the
        /// command columns even when UseStandartCommands is true; failures come back as 0.
        /// </summary>
        public async Task<long> UpdatePrinterDriver(PrinterDriver printerDriver)
        {
            try
            {
                ContentValues values = GetContentValuesFromPrinterDriver(printerDriver);
                return await UpdateAsync(DbTableName, values, "ID=?", new[] { "" + printerDriver.Id });
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Builds a PrinterDriver from the reader's current row using the inherited typed getters,
        /// so the caller must have advanced the reader onto a row first.
        /// </summary>
        private PrinterDriver GetPrinterDriverFromResult(DbDataReader reader)
        {
            var printerDriver = new PrinterDriver()
            {
                Id = GetIntValueByName(reader, "ID"),
                Name = GetStringValueByName(reader, "tpPrinterName"),
                IpAdress = GetStringValueByName(reader, "tpPrinterServerIP"),
                Port = GetIntValueByName(reader, "tpPrinterPort"),
                LineCharCount = GetIntValueByName(reader, "tpPrinterCharCountProLine"),
                LineSpacing = GetIntValueByName(reader, "tpPrinterLineSpacing"),
                UseStandartCommands = GetBooleanValueByName(reader, "tpUseESCPOS")
            };

            // Custom command bytes are read only when standard commands are off; when tpUseESCPOS
            // is true these properties keep whatever PrinterDriver itself initializes them to,
            // even if the columns hold data.
            if (!printerDriver.UseStandartCommands)
            {
                // Each command column holds a byte sequence as text split by
                // Constants.DatabaseListSeparator, the same separator
                // GetContentValuesFromPrinterDriver uses when writing.
                printerDriver.SetTextAlignCommand = GetByteArrayValueByName(reader, "tpSetTextAlignCommand",Constants.DatabaseListSeparator);
                printerDriver.AlignLeft =GetByteValueByName(reader, "tpTextAlignLeftValue");
                printerDriver.AlignCenter = GetByteValueByName(reader, "tpTextAlignCenterValue");
                printerDriver.AlignRight = GetByteValueByName(reader, "tpTextAlignRightValue");

                printerDriver.LineFeedCommand = GetByteArrayValueByName(reader, "tpLineFeedCommand",Constants.DatabaseListSeparator);

                printerDriver.InitPrinterCommand = GetByteArrayValueByName(reader, "tpInitPrinterCommand", Constants.DatabaseListSeparator);

                printerDriver.CutPaperCommand = GetByteArrayValueByName(reader, "tpCutParerCommand", Constants.DatabaseListSeparator);

                printerDriver.OpenCashDrawerCommand = GetByteArrayValueByName(reader, "tpOpenCashBoxCommand", Constants.DatabaseListSeparator);

                printerDriver.SetPrintModeCommand = GetByteArrayValueByName(reader, "tpSetPrintModeCommand", Constants.DatabaseListSeparator);

                printerDriver.SetCharsetCommand = GetByteArrayValueByName(reader, "tpSetCharsetCommand", Constants.DatabaseListSeparator);
                printerDriver.SetDefaultLineSpacingCommand = GetByteArrayValueByName(reader, "tpSetDefaultLineSpacingCommand", Constants.DatabaseListSeparator);
                printerDriver.SetLineSpacingCommand = GetByteArrayValueByName(reader, "tpSetLineSpacingCommand", Constants.DatabaseListSeparator);

                printerDriver.PrintNvImageCommand = GetByteArrayValueByName(reader, "tpPrintNVImageCommand", Constants.DatabaseListSeparator);

                printerDriver.PrintImageNormal = GetByteValueByName(reader, "tpPrintNVImageNormalValue");
                printerDriver.PrintImageDoubleWidth = GetByteValueByName(reader, "tpPrintNVImageDoubleWidthValue");
                printerDriver.PrintImageDoubleHeight = GetByteValueByName(reader, "tpPrintNVImageDoubleHeightValue");
                // The column name read here must stay identical to the one written in
                // GetContentValuesFromPrinterDriver, or the value is lost on the round trip.
                printerDriver.PrintImageQuadruple = GetByteValueByName(reader, "tpPrintNVImageDoubleQuadrupleValue");
            }
            // The Windows printer name is read in both command modes.
            printerDriver.WinHandle= GetStringValueByName(reader, "tpPrinterWindowsName");
            return printerDriver;
        }

        /// <summary>
        /// Builds the column set shared by insert and update; ID is left out, so the row's ID is
        /// never written from here.
        /// </summary>
        private static ContentValues GetContentValuesFromPrinterDriver(PrinterDriver printerDriver)
        {
            var values = new ContentValues();
            values.Put("tpPrinterName", printerDriver.Name);
            values.Put("tpPrinterServerIP", printerDriver.IpAdress);
            values.Put("tpPrinterPort", printerDriver.Port);
            values.Put("tpPrinterCharCountProLine", printerDriver.LineCharCount);
            values.Put("tpPrinterLineSpacing", printerDriver.LineSpacing);

            // Byte arrays are flattened into separator-joined text so each fits one column;
            // GetPrinterDriverFromResult splits them back with the same separator.
            values.Put("tpSetTextAlignCommand", StringUtility.GetCsvFromByteArray(printerDriver.SetTextAlignCommand,Constants.DatabaseListSeparator));
            values.Put("tpTextAlignLeftValue", printerDriver.AlignLeft);
            values.Put("tpTextAlignCenterValue", printerDriver.AlignCenter);
            values.Put("tpTextAlignRightValue", printerDriver.AlignRight);

            values.Put("tpLineFeedCommand", StringUtility.GetCsvFromByteArray(printerDriver.LineFeedCommand, Constants.DatabaseListSeparator));

            values.Put("tpInitPrinterCommand", StringUtility.GetCsvFromByteArray(printerDriver.InitPrinterCommand, Constants.DatabaseListSeparator));
            values.Put("tpCutParerCommand", StringUtility.GetCsvFromByteArray(printerDriver.CutPaperCommand, Constants.DatabaseListSeparator));
            values.Put("tpOpenCashBoxCommand", StringUtility.GetCsvFromByteArray(printerDriver.OpenCashDrawerCommand, Constants.DatabaseListSeparator));

            values.Put("tpSetPrintModeCommand", StringUtility.GetCsvFromByteArray(printerDriver.SetPrintModeCommand, Constants.DatabaseListSeparator));

            values.Put("tpSetCharsetCommand", StringUtility.GetCsvFromByteArray(printerDriver.SetCharsetCommand, Constants.DatabaseListSeparator));
            values.Put("tpSetDefaultLineSpacingCommand", StringUtility.GetCsvFromByteArray(printerDriver.SetDefaultLineSpacingCommand, Constants.DatabaseListSeparator));
            values.Put("tpSetLineSpacingCommand", StringUtility.GetCsvFromByteArray(printerDriver.SetLineSpacingCommand, Constants.DatabaseListSeparator));

            values.Put("tpPrintNVImageCommand", StringUtility.GetCsvFromByteArray(printerDriver.PrintNvImageCommand, Constants.DatabaseListSeparator));

            values.Put("tpPrintNVImageNormalValue", printerDriver.PrintImageNormal);
            values.Put("tpPrintNVImageDoubleWidthValue", printerDriver.PrintImageDoubleWidth);
            values.Put("tpPrintNVImageDoubleHeightValue", printerDriver.PrintImageDoubleHeight);
            values.Put("tpPrintNVImageDoubleQuadrupleValue", printerDriver.PrintImageQuadruple);
            // The mode flag is always written, so on the next read it decides again whether the
            // command columns above are loaded.
            values.Put("tpUseESCPOS", printerDriver.UseStandartCommands);
            values.Put("tpPrinterWindowsName", printerDriver.WinHandle);
            return values;
        }
    }
}
