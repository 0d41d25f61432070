/*
 * Writes fiscal transaction and report records to two XML files at once: a readable one through
 * WrXmlDoc and an encoded one through WrXmlDoc64. The first export call opens both files via
 * CreateXmlHeaders, which starts the root element and writes the shared document-information and
 * timParams blocks. Later exports append records inside that still-open root, reading their values
 * from members inherited from InsikaReport. Each record is flushed right after it is written.
 * CloseXmlFiles ends both documents, closes the streams and clears FileStream, so the next export
 * truncates and recreates both files.
 */
using PCSC.Monitoring;
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DalraFen
{
    public class InsikaXmlExport : InsikaReport
    {

        /// <summary>
        /// Paths of the clear-text file and the encoded file; both must be set before the first
        /// export, since CreateXmlHeaders opens them with FileMode.Create, which overwrites any
        /// existing file.
        /// </summary>
        public string XmlFileName { get; set; } = null;
        public string XmlFileName64 { get; set; } = null;
        /// <summary>
        /// FileStream doubles as the open flag: the export methods create the headers only while it
        /// is null, and CloseXmlFiles resets it.
        /// </summary>
        public Stream FileStream { get; set; } = null;
        public Stream FileStream64 { get; set; } = null;
        /// <summary>
        /// These writers stay open between exports, and each record is appended inside the root
        /// element they started.
        /// </summary>
        public XmlWriter WrXmlDoc { get; set; } = null;
        public XmlWriter WrXmlDoc64 { get; set; } = null;

        public XmlDocument XmlDoc { get; set; } = null;
        public XmlDocument XmlDoc64 { get; set; } = null;
        /// <summary>
        /// Opens both files in the same loop, so both get an identical prologue: the XML
        /// declaration, the open insika root, a document-information element holding version 1.0,
        /// and the timParams block. The root is left open for records and is closed only by
        /// CloseXmlFiles. Streams and writers are stored in the properties only after the loop has
        /// finished.
        /// </summary>
        public void CreateXmlHeaders()
        {
            // Holds the root name, the header element name, the version element name and the
            // version value in that order, indexed 0 to 3 below.
            string[] rootNodeName = new string[] { "insika", "document-information", "version", "1.0" };

            // Default settings, so the output is written without indentation.
            XmlWriterSettings settings = new XmlWriterSettings();

            var streams = new Stream[2];
            var fileNames = new string[] { XmlFileName, XmlFileName64 };
            var writers = new XmlWriter[2];
            for (int i = 0; i < streams.Length; i++)
            {
                // FileShare.None keeps other processes from opening the file while the exporter
                // holds it.
                streams[i] = File.Open(
                    fileNames[i],
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.None);

                if (streams[i] == null)
                    throw new Exception("The File " + fileNames[i] + " could not be opened");

                writers[i] = XmlWriter.Create(
                    streams[i],
                    settings);

                writers[i].WriteStartDocument();
                writers[i].WriteStartElement(rootNodeName[0]);

                writers[i].WriteStartElement(rootNodeName[1]);
                writers[i].WriteElementString(
                    rootNodeName[2],
                    rootNodeName[3]);
                // Closes document-information only; the insika root stays open for the records.
                writers[i].WriteEndElement();

                //these are the same for normal and 64 files
                ExportXmlTaxModuleParamaeters(writers[i]);

            }
            FileStream = streams[0];
            FileStream64 = streams[1];
            WrXmlDoc = writers[0];
            WrXmlDoc64 = writers[1];


        }

        /// <summary>
        /// Writes the timParams block and is called once per file from CreateXmlHeaders.
        /// itemProfile is a fixed value, and tpIdNo holds the number current when the header is
        /// written.
        /// </summary>
        public void ExportXmlTaxModuleParamaeters(XmlWriter pwrXmlDoc)
        {
            pwrXmlDoc.WriteStartElement("timParams");
            pwrXmlDoc.WriteElementString("timVersion", TimVersion);
            pwrXmlDoc.WriteElementString("tpId", TaxPayerId);
            pwrXmlDoc.WriteElementString("tpIdNo", TaxPayerIdCurrentNumber.ToString());
            pwrXmlDoc.WriteElementString("itemProfile", "1");
            pwrXmlDoc.WriteElementString("certificate", CertificateBase64String);
            pwrXmlDoc.WriteEndElement();

        }

        /// <summary>
        /// Writes one clear-text transaction element: header fields, the item list, the item hash,
        /// the sequence number, the non-empty tax containers and the signature. The writer must
        /// already be open, which ExportXmlTransaction ensures.
        /// </summary>
        public void ExportXmlTransactionClearText()
        {
            //write fixed structure
            WrXmlDoc.WriteStartElement("transaction");

            WrXmlDoc.WriteElementString("date", TransactionDate);
            WrXmlDoc.WriteElementString("time", TransactionTime);

            WrXmlDoc.WriteElementString("tpId", TaxPayerId);
            WrXmlDoc.WriteElementString("tpIdNo", TaxPayerIdCurrentNumber.ToString());

            WrXmlDoc.WriteElementString("operatorId", InsikaOperator);
            // D4 pads the integer code to four digits, e.g. 978 becomes 0978; the zero alignment
            // adds no padding of its own.
            WrXmlDoc.WriteElementString("currency", string.Format("{0,0:D4}", CurrencyCode));

            // Flags are written as empty elements, e.g. an empty vatAddon element, and appear only
            // when the flag is set.
            if (ValueAddedTaxNotIncluded)
                WrXmlDoc.WriteElementString("vatAddon", null);
            if (TrainingMode)
                WrXmlDoc.WriteElementString("training", null);

            WrXmlDoc.WriteStartElement("itemList");
            foreach (InsikaHashItem item in HashItems)
            {
                WrXmlDoc.WriteStartElement("item");

                // Invariant culture keeps a dot as the decimal separator regardless of the
                // machine's locale, e.g. 1.5 rather than 1,5.
                WrXmlDoc.WriteElementString("qnt", item.QuantityOrNumber.ToString(CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(item.QuantityUnit))
                    WrXmlDoc.WriteElementString("unit", item.QuantityUnit);
                WrXmlDoc.WriteElementString("name", item.CommercialDesignation);

                if (item.DiscountOrSurcharge)
                    WrXmlDoc.WriteElementString("discountSurcharge", null);
                if (item.Voucher)
                    WrXmlDoc.WriteElementString("voucher", null);

                // Zero prices are skipped and names follow the array position, so prices of 199, 0
                // and 50 yield price1 199 and price3 50 with no price2.
                for (int i = 0; i < item.Prices.Length; i++)
                {
                    if (item.Prices[i] != 0)
                        WrXmlDoc.WriteElementString("price" + (i + 1), item.Prices[i].ToString());
                }

                WrXmlDoc.WriteEndElement();
            }
            WrXmlDoc.WriteEndElement();

            WrXmlDoc.WriteElementString("hashTransactionItems", HashCodeString);

            WrXmlDoc.WriteElementString("seqNoTransaction", BookingSeqenceNumber.ToString());

            // A container is written when it has positive or negative turnover. Inside it,
            // turnover is always written, while turnoverNeg, vat and vatRate appear only when
            // non-zero.
            for (int i = 0; i < TransactionContainers.Length; i++)
            {
                if (TransactionContainers[i].Turnover != 0 || TransactionContainers[i].NegativeTurnover != 0)
                {

                    string transationContainerNodeName = string.Empty;
                    // Indices 0 to 5 map to containerVat1 to containerVat6, index 6 to the
                    // third-party container and index 7 to the delivery-note container.
                    if (i < 6)
                        transationContainerNodeName = "containerVat" + (i + 1);
                    else if (i == 6)
                        transationContainerNodeName = "containerThirdparty";
                    else if (i == 7)
                        transationContainerNodeName = "containerDeliverynote";

                    WrXmlDoc.WriteStartElement(transationContainerNodeName);


                    WrXmlDoc.WriteElementString(
                        "turnover",
                        TransactionContainers[i].Turnover.ToString());
                    if (TransactionContainers[i].NegativeTurnover != 0)
                        WrXmlDoc.WriteElementString(
                            "turnoverNeg",
                            TransactionContainers[i].NegativeTurnover.ToString());
                    if (TransactionContainers[i].ValueAddedTax != 0)
                        WrXmlDoc.WriteElementString(
                            "vat",
                            TransactionContainers[i].ValueAddedTax.ToString());
                    if (TransactionContainers[i].ValueAddedTaxRate != 0)
                        WrXmlDoc.WriteElementString(
                            "vatRate",
                            string.Format("{0,0:D4}", TransactionContainers[i].ValueAddedTaxRate));

                    WrXmlDoc.WriteEndElement();
                }
            }
            // The sig element is always written for transactions, unlike reports, which drop it
            // when the signature is empty.
            WrXmlDoc.WriteElementString("sig", SignatureString);
            WrXmlDoc.WriteEndElement();
            // Flushing after each record pushes it to the file while the root element is still
            // open.
            WrXmlDoc.Flush();
        }

        /// <summary>
        /// Writes the encoded counterpart of the transaction to the second file: the encoded item
        /// list plus the request and response strings, then flushes.
        /// </summary>
        public void ExportXmlTransaction64()
        {

            WrXmlDoc64.WriteStartElement("transactionEncoded");

            WrXmlDoc64.WriteElementString("itemListEncoded", GetItemListEncoded());
            WrXmlDoc64.WriteElementString("transactionRequest", TransactionBase64Request);
            WrXmlDoc64.WriteElementString("transactionResponse", TransactionBase64Reciver);


            WrXmlDoc64.WriteEndElement();
            WrXmlDoc64.Flush();
        }

        /// <summary>
        /// Writes one clear-text report element. Report containers are fetched once at the start
        /// and then indexed 0 to 8: positions 0 to 5 are tax-rate containers, and 6 to 8 are the
        /// third-party, delivery-note and training containers.
        /// </summary>
        public void ExportXmlReportClearText()
        {
            ReportContainer[] ReportContainers = GetReportContainers();
            WrXmlDoc.WriteStartElement("report");

            WrXmlDoc.WriteElementString("date", GetReportDate());
            WrXmlDoc.WriteElementString("time", GetReportTime());

            // LifeCycle is padded to two digits, e.g. 3 becomes 03.
            WrXmlDoc.WriteElementString("lifeCycle", string.Format("{0,0:D2}", LifeCycle));

            WrXmlDoc.WriteElementString("tpId", TaxPayerId);
            WrXmlDoc.WriteElementString("tpIdNo", TaxPayerIdCurrentNumber.ToString());
            WrXmlDoc.WriteElementString("seqNoReport", EndOfDaySeqeneceNumber.ToString());
            WrXmlDoc.WriteElementString("seqNoTransactionFirst", GetFirstBookingSequenceNummer().ToString());
            WrXmlDoc.WriteElementString("seqNoTransactionLast", GetLastBookingSequenceNummer().ToString());


            // The same inclusion rule applies as for transactions, but vatRate is always written
            // here, and overflow and vatChange flags may follow as empty elements.
            for (int i = 0; i < 6; i++)
            {
                if (ReportContainers[i].Turnover != 0 || ReportContainers[i].NegativeTurnover != 0)
                {

                    string reportContainerNodeName = "containerVat" + (i + 1);

                    WrXmlDoc.WriteStartElement(reportContainerNodeName);

                    WrXmlDoc.WriteElementString(
                        "turnover",
                        ReportContainers[i].Turnover.ToString());
                    if (ReportContainers[i].NegativeTurnover != 0)
                        WrXmlDoc.WriteElementString(
                            "turnoverNeg",
                            ReportContainers[i].NegativeTurnover.ToString());
                    if (ReportContainers[i].ValueAddedTax != 0)
                        WrXmlDoc.WriteElementString(
                            "vat",
                            ReportContainers[i].ValueAddedTax.ToString());
                    WrXmlDoc.WriteElementString(
                            "vatRate",
                            string.Format("{0,0:D4}", ReportContainers[i].ValueAddedTaxRate));

                    if (ReportContainers[i].FlagTurnoverOverflow)
                        WrXmlDoc.WriteElementString("overflow", null);
                    if (ReportContainers[i].FlagChangeAddedTaxRate)
                        WrXmlDoc.WriteElementString("vatChange", null);
                    WrXmlDoc.WriteEndElement();
                }
            }

            string[] specialContainerNodeNames = new string[] { "containerThirdparty", "containerDeliverynote", "containerTraining" };
            // Special containers are written only when Turnover is non-zero and carry a booking
            // count instead of tax fields; the name array is indexed with i - 6.
            for (int i = 6; i < 9; i++)
            {
                if (ReportContainers[i].Turnover != 0)
                {
                    WrXmlDoc.WriteStartElement(specialContainerNodeNames[i - 6]);

                    WrXmlDoc.WriteElementString(
                        "turnover",
                        ReportContainers[i].Turnover.ToString());
                    WrXmlDoc.WriteElementString(
                        "cnt",
                        ReportContainers[i].BookingsCounter.ToString());

                    if (ReportContainers[i].FlagTurnoverOverflow)
                        WrXmlDoc.WriteElementString("overflow", null);

                    WrXmlDoc.WriteEndElement();
                }
            }

            // A report without a signature omits the sig element altogether.
            string signature = SignatureString;
            if (!string.IsNullOrEmpty(signature))
                WrXmlDoc.WriteElementString("sig", signature);
            WrXmlDoc.WriteEndElement();
            WrXmlDoc.Flush();
        }

        /// <summary>
        /// Writes the encoded report request and response to the second file and flushes.
        /// </summary>
        public void ExportXmlReport64()
        {

            WrXmlDoc64.WriteStartElement("reportEncoded");
            WrXmlDoc64.WriteElementString("reportRequest", GetReportRequest());
            WrXmlDoc64.WriteElementString("reportResponse", GetReportResponse());


            WrXmlDoc64.WriteEndElement();
            WrXmlDoc64.Flush();
        }

        /// <summary>
        /// Entry point for one transaction: opens both files on first use, then writes the
        /// clear-text record before the encoded one.
        /// </summary>
        public void ExportXmlTransaction()
        {
            if (FileStream == null)
                CreateXmlHeaders();
            ExportXmlTransactionClearText();
            ExportXmlTransaction64();
        }

        /// <summary>
        /// Entry point for one report, with the same lazy opening and the same
        /// clear-text-then-encoded order as transactions.
        /// </summary>
        public void ExportXmlReport()
        {
            if (FileStream == null)
                CreateXmlHeaders();
            ExportXmlReportClearText();
            ExportXmlReport64();
        }

        /// <summary>
        /// Ends the insika root and the document in each file, then flushes and closes the writer
        /// and the stream. Nothing happens when no files are open. Clearing both stream properties
        /// makes the next export reopen and overwrite the files.
        /// </summary>
        public void CloseXmlFiles()
        {
            if (FileStream != null)
            {
                WrXmlDoc.WriteEndElement();
                WrXmlDoc.WriteEndDocument();
                WrXmlDoc.Flush();
                WrXmlDoc.Close();
                FileStream.Close();
                WrXmlDoc64.WriteEndElement();
                WrXmlDoc64.WriteEndDocument();
                WrXmlDoc64.Flush();
                WrXmlDoc64.Close();
                FileStream64.Close();
                FileStream = null;
                FileStream64 = null;
            }
        }

    }
}
