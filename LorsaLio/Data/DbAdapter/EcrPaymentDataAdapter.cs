/*
 * Stores and loads card-terminal payment results in the storage.ecrpayments table as
 * EcrZvtResponseWrapper objects. Read methods open a fresh MySqlConnection into the inherited
 * Connection member, run a RawQueryCommand query, and map rows through GetEcrPaymentFromResult.
 * InsertEcrPayment goes the other way, through GetContentValuesFromEcrPayment and the base
 * InsertAsync. The two mapping methods must agree on column names; Id is read back but never
 * written.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using IxnoNo;
using IxnoNo.Wrappers.Ecr;
using MySql.Data.MySqlClient;

namespace LorsaLio.Data.DbAdapter
{
    public class EcrPaymentDataAdapter : BaseDbAdapter
    {
        private const string DbTableName = "storage.ecrpayments";

        /// <summary>
        /// The optional table name is passed only to the base class. The queries in this class
        /// always build their SQL from the DbTableName constant, so a different name here does not
        /// change which table they read.
        /// </summary>
        public EcrPaymentDataAdapter(string connectionString, string dbTableName = DbTableName) : base(
            connectionString, dbTableName)
        {
        }


        /// <summary>
        /// Returns every payment with the highest Id first, or an empty list when the reader yields
        /// no rows.
        /// </summary>
        public async Task<List<EcrZvtResponseWrapper>> GetAlEcrPayments()
        {
            var ecrPayments = new List<EcrZvtResponseWrapper>();
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " ORDER BY Id desc"))
                {
                    var reader = await command.ExecuteReaderAsync();

                    if (reader == null)
                    {
                        return ecrPayments;
                    }

                    while (await reader.ReadAsync())
                    {
                        var ecrPayment = GetEcrPaymentFromResult(reader);
                        if (ecrPayment != null)
                        {
                            ecrPayments.Add(ecrPayment);
                        }
                    }
                }
            }

            return ecrPayments;
        }

        public async Task<EcrZvtResponseWrapper> GetEcrPaymentByReceiptId(int id)
        {
            using (Connection = new MySqlConnection(Constants.MySqlConnection))
            {
                if (Connection.State == System.Data.ConnectionState.Closed)
                {
                    Connection.Open();
                }

                // The int id is sent as its decimal string and compared with the TerminalReceiptId
                // column, which the mapper reads as a long.
                using (var command = RawQueryCommand("SELECT * FROM " + DbTableName + " WHERE TerminalReceiptId=?",
                    id.ToString()))
                {
                    var reader = await command.ExecuteReaderAsync();

                    // ReadAsync moves to the first row; when it returns false, no receipt matched
                    // and null is returned. If several rows share the receipt id, only the first
                    // one the server returns is mapped.
                    if (reader == null || !await reader.ReadAsync())
                    {
                        return null;
                    }

                    return GetEcrPaymentFromResult(reader);
                }
            }
        }

        /// <summary>
        /// Returns the value from InsertAsync. If mapping or the insert throws, it returns 0, so 0
        /// also stands for any failure.
        /// </summary>
        public async Task<long> InsertEcrPayment(EcrZvtResponseWrapper zReport)
        {
            long insertedRow = 0;
            try
            {
                var cv = GetContentValuesFromEcrPayment(zReport);
                insertedRow = await InsertAsync(DbTableName, cv);
            }
            catch (Exception ex)
            {
                // ignored
            }

            return insertedRow;
        }

        #region Private Methods

        /// <summary>
        /// Builds the wrapper from named columns through the base typed getters, including Id,
        /// which the insert mapping leaves out.
        /// </summary>
        private EcrZvtResponseWrapper GetEcrPaymentFromResult(DbDataReader reader)
        {
            var presentPayment = new EcrZvtResponseWrapper
            {
                Id = GetIntValueByName(reader, "Id"),
                EcrType = GetIntValueByName(reader, "EcrType"),
                Exception = GetStringValueByName(reader, "Exception"),
                CreditCardAdditional = GetStringValueByName(reader, "CreditCardAdditional"),
                CreditCardContractNumber = GetStringValueByName(reader, "CreditCardContractNumber"),
                PaymentType = GetIntValueByName(reader, "PaymentType"),
                CardTypeName = GetStringValueByName(reader, "CardTypeName"),
                CardTypeId = GetIntValueByName(reader, "CardTypeId"),
                TraceNumber = GetLongValueByName(reader, "TraceNumber"),
                SequenceNumber = GetLongValueByName(reader, "SequenceNumber"),
                Success = GetBooleanValueByName(reader, "Success"),
                TerminalId = GetLongValueByName(reader, "TerminalId"),
                TransactionId = GetLongValueByName(reader, "TransactionId"),
                TerminalReceiptId = GetLongValueByName(reader, "TerminalReceiptId")
            };

            return presentPayment;
        }

        /// <summary>
        /// Writes thirteen columns, every mapped property except Id. Each key must match the name
        /// read in GetEcrPaymentFromResult for a stored payment to load back with the same values.
        /// </summary>
        private static ContentValues GetContentValuesFromEcrPayment(EcrZvtResponseWrapper wrapper)
        {
            var cv = new ContentValues();

            cv.Put("EcrType", wrapper.EcrType);
            cv.Put("Exception", wrapper.Exception);
            cv.Put("CreditCardAdditional", wrapper.CreditCardAdditional);
            cv.Put("CreditCardContractNumber", wrapper.CreditCardContractNumber);

            cv.Put("PaymentType", wrapper.PaymentType);
            cv.Put("CardTypeName", wrapper.CardTypeName);
            cv.Put("CardTypeId", wrapper.CardTypeId);

            cv.Put("TraceNumber", wrapper.TraceNumber);
            cv.Put("SequenceNumber", wrapper.SequenceNumber);

            cv.Put("Success", wrapper.Success);

            cv.Put("TerminalId", wrapper.TerminalId);

            cv.Put("TransactionId", wrapper.TransactionId);
            cv.Put("TerminalReceiptId", wrapper.TerminalReceiptId);

            return cv;
        }

        #endregion
    }
}
