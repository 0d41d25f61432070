/*
 * Writes INSIKA transaction and report data as XML into two files: one in clear text and one
 * holding the Base64-encoded card requests and responses. SetXMLFiles must run before the first
 * export. The first ExportXMLTransaction or ExportXMLReport opens both files, writes a header and
 * TIM parameters to each, and leaves the root element open. Each export then appends one element
 * to each file and flushes. CloseXMLFiles ends the root and the documents and closes the streams.
 */
using System;
using System.Xml;
using System.IO;
using System.Globalization;

namespace InsikaLinuxServer
{
    public class InsikaXMLExport : InsikaReport
    {
        private String xmlFileName     = null;
        private String xmlFileName64   = null;
        private Stream fileStream      = null;
        private Stream fileStream64    = null;
        private XmlWriter wrXmlDoc     = null;
        private XmlWriter wrXmlDoc64   = null;
        private XmlDocument xmlDoc     = null;
        private XmlDocument xmlDoc64   = null;

        public InsikaXMLExport()
            : base()
        {
        }

        /// <summary>
        /// Only stores the paths; the files are opened on the first export.
        /// </summary>
        public void SetXMLFiles(String xmlFileName, String xmlFileName64)
        {
            this.xmlFileName   = xmlFileName;
            this.xmlFileName64 = xmlFileName64;
        }

        /// <summary>
        /// Opens both files with FileMode.Create, so existing content is replaced. In each file it
        /// writes an open &lt;insika&gt; root, a closed document-information/version block and the
        /// timParams block. Index 0 is the clear-text file and index 1 the encoded file.
        /// </summary>
        private void CreateXMLHeaders()
        {
            int i;
            var headValues = new String[] {"insika", 
                                           "document-information",
                                           "version", 
                                           "1.0"};
            
            Stream[] streams = new Stream[2];
            String[] strings = new String[2];

            strings[0] = this.xmlFileName;
            strings[1] = this.xmlFileName64;
            var xmlW = new XmlWriter[2];
            var xmlWSettings = new XmlWriterSettings();

            for (i = 0; i < streams.Length; i++)
            {
                streams[i] = File.Open(strings[i], FileMode.Create, FileAccess.Write, FileShare.None);
                if (streams[i] == null)
                    throw new Exception("Die Datei " + strings[i] + " konnte nicht geöffnet werden");
                xmlW[i] = XmlWriter.Create(streams[i], xmlWSettings);
                xmlW[i].WriteStartDocument();
                xmlW[i].WriteStartElement(headValues[0]);
                xmlW[i].WriteStartElement(headValues[1]);
                xmlW[i].WriteElementString(headValues[2], headValues[3]);
                // Closes only document-information; <insika> stays open until CloseXMLFiles.
                xmlW[i].WriteEndElement();
                ExportXMLTimParams(xmlW[i]);
            }
            this.fileStream    = streams[0];
            this.fileStream64  = streams[1];
            this.wrXmlDoc      = xmlW[0];
            this.wrXmlDoc64    = xmlW[1];
        }

        /// <summary>
        /// Appends one &lt;transaction&gt; element built from the inherited transaction state. Flag
        /// elements such as vatAddon and training are written empty.
        /// </summary>
        private void ExportXMLTransactionClearText()
        {
            long tlong;

            wrXmlDoc.WriteStartElement("transaction");

            wrXmlDoc.WriteElementString("date", GetTransactionDate());
            wrXmlDoc.WriteElementString("time", GetTransactionTime());
            wrXmlDoc.WriteElementString("tpId", GetTaxPayerID());
            UInt32 t = GetTaxPayerIDCurrentNummer();
            wrXmlDoc.WriteElementString("tpIdNo", Convert.ToString(t));
            wrXmlDoc.WriteElementString("operatorId", Operator);
            wrXmlDoc.WriteElementString("currency", string.Format("{0, 0:D4}", GetCurrencyCode()));
            if (IsValueAddedTaxNotIncluded())
                wrXmlDoc.WriteElementString("vatAddon", null);
            if (IsTrainingMode())
                wrXmlDoc.WriteElementString("training", null);

            wrXmlDoc.WriteStartElement("itemList");
            InsikaHashItem[] items = hashItems;
            
            foreach (InsikaHashItem i in items)
            {
                wrXmlDoc.WriteStartElement("item");
                float tfloat = i.quantityOrNumber;
                // Invariant culture keeps the decimal separator a period whatever the host locale.
                wrXmlDoc.WriteElementString("qnt", Convert.ToString(tfloat, CultureInfo.InvariantCulture));
                if (!string.IsNullOrEmpty(i.quantityUnit))
                    wrXmlDoc.WriteElementString("unit", Convert.ToString(i.quantityUnit));
                wrXmlDoc.WriteElementString("name", i.commercialDesignation);
                if (i.discountOrSurcharge)
                    wrXmlDoc.WriteElementString("discountSurcharge", null);
                if (i.voucher)
                    wrXmlDoc.WriteElementString("voucher", null);

                int j = 0;
                Int64[] prices = i.prices;
                // Zero prices are omitted, and names are 1-based, so a nonzero prices[1] is
                // written as price2.
                for (; j < prices.Length; j++)
                {                    
                    Int64 price = prices[j];
                    if (price != 0)
                    {
                        tlong = price;
                        wrXmlDoc.WriteElementString("price" + Convert.ToString(j + 1), Convert.ToString(tlong));
                    }
                }
                wrXmlDoc.WriteEndElement(); // end of <item> tag
            }
            wrXmlDoc.WriteEndElement();
            wrXmlDoc.WriteElementString("hashTransactionItems", GetHashCodeString());

            UInt32 n = GetBookingSequenceNummer();
            wrXmlDoc.WriteElementString("seqNoTransaction", Convert.ToString(n));
            for (int i = 0; i < GetTransactionContainersLength(); i++)
            {
                // Containers with neither positive nor negative turnover are skipped. Indices 0..5
                // become containerVat1..6, 6 becomes containerThirdparty and 7 becomes
                // containerDeliverynote.
                if ((this[i].turnover != 0) || (this[i].negativeTurnover != 0))
                {
                    String containerVat = null;

                    if (i < 6)
                        containerVat = "containerVat" + Convert.ToString(i + 1);
                    else if (i == 6)
                        containerVat = "containerThirdparty";
                    else if (i == 7)
                        containerVat = "containerDeliverynote";

                    wrXmlDoc.WriteStartElement(containerVat);

                    tlong = this[i].turnover;
                    wrXmlDoc.WriteElementString("turnover", Convert.ToString(tlong));
                    if (this[i].negativeTurnover != 0)
                    {
                        tlong = this[i].negativeTurnover;
                        wrXmlDoc.WriteElementString("turnoverNeg", Convert.ToString(tlong));
                    }
                    if (this[i].valueAddedTax != 0)
                    {
                        tlong = this[i].valueAddedTax;
                        wrXmlDoc.WriteElementString("vat", Convert.ToString(tlong));
                    }
                    if (this[i].valueAddedTaxRate != 0)
                        wrXmlDoc.WriteElementString("vatRate", string.Format("{0, 0:D4}", this[i].valueAddedTaxRate));
                    wrXmlDoc.WriteEndElement();
                }
            }
            wrXmlDoc.WriteElementString("sig", GetSignaturString());
            wrXmlDoc.WriteEndElement(); // end of <transaction> tag
            wrXmlDoc.Flush();
        }

        /// <summary>
        /// Appends the Base64 item list, request and response of the same transaction to the
        /// encoded file.
        /// </summary>
        private void ExportXMLTransaction64()
        {
            wrXmlDoc64.WriteStartElement("transactionEncoded");
            wrXmlDoc64.WriteElementString("itemListEncoded", GetItemListEncoded());
            wrXmlDoc64.WriteElementString("transactionRequest", GetTransactionRequest());
            wrXmlDoc64.WriteElementString("transactionResponse", GetTransactionReceive());
            wrXmlDoc64.WriteEndElement(); // end of <TransactionEncoded> tag
            wrXmlDoc64.Flush();
        }

        /// <summary>
        /// Appends one &lt;report&gt; element from the state left by the last InsikaReport command.
        /// Tax containers 0..5 and the three special containers 6..8 use different rules for which
        /// children appear.
        /// </summary>
        private void ExportXMLReportClearText()
        {
            int i;

            wrXmlDoc.WriteStartElement("report");
            wrXmlDoc.WriteElementString("date", GetReportDate());
            wrXmlDoc.WriteElementString("time", GetReportTime());
            wrXmlDoc.WriteElementString("lifeCycle", string.Format("{0, 0:D2}", GetLifeCycle()));
            wrXmlDoc.WriteElementString("tpId", GetTaxPayerID());
            UInt32 t = GetTaxPayerIDCurrentNummer();
            wrXmlDoc.WriteElementString("tpIdNo", Convert.ToString(t));

            t = GetEndOfDaySequenceNummer();
            wrXmlDoc.WriteElementString("seqNoReport", Convert.ToString(t));

            t = GetFirstBookingSequenceNummer();
            wrXmlDoc.WriteElementString("seqNoTransactionFirst", Convert.ToString(t));

            t = GetLastBookingSequenceNummer();
            wrXmlDoc.WriteElementString("seqNoTransactionLast", Convert.ToString(t));

            // A tax container appears when either turnover is nonzero, and its vatRate is always
            // written, even when it is zero.
            for (i = 0; i < 6; i++)
            {
                if ((this.reportContainers[i].turnover != 0) || (this.reportContainers[i].negativeTurnover != 0))
                {
                    var containerVat = "containerVat" + Convert.ToString(i + 1);
                    wrXmlDoc.WriteStartElement(containerVat);
                    Int64 tlong = this.reportContainers[i].turnover;
                    wrXmlDoc.WriteElementString("turnover", Convert.ToString(tlong));
                    Int64 t64 = this.reportContainers[i].negativeTurnover;
                    if (t64 != 0)
                    {
                        tlong = t64;
                        wrXmlDoc.WriteElementString("turnoverNeg", Convert.ToString(t64));
                    }
                    t64 = this.reportContainers[i].valueAddedTax;
                    if (t64 != 0)
                    {
                        tlong = t64;
                        wrXmlDoc.WriteElementString("vat", Convert.ToString(t64));
                    }
                    wrXmlDoc.WriteElementString("vatRate", string.Format("{0, 0:D4}", this.reportContainers[i].valueAddedTaxRate));
                    if (this.reportContainers[i].flagTurnoverOverflow)
                        wrXmlDoc.WriteElementString("overflow", null);
                    if (this.reportContainers[i].flagChangeAddedTaxRate)
                        wrXmlDoc.WriteElementString("vatChange", null);
                    wrXmlDoc.WriteEndElement();
                }
            }
            // Slots 6, 7 and 8 map to these names in order and are written only when turnover is
            // nonzero; they carry a bookings count instead of tax values.
            String[] containerNames = { "containerThirdparty", "containerDeliverynote", "containerTraining"};
            for (i = 6; i < (6 + 3); i++)
            {
                if (this.reportContainers[i].turnover != 0)
                {
                    wrXmlDoc.WriteStartElement(containerNames[i - 6]);
                    Int64 tlong = this.reportContainers[i].turnover;
                    wrXmlDoc.WriteElementString("turnover", Convert.ToString(tlong));
                    UInt32 t32 = this.reportContainers[i].bookingsCounter;
                    wrXmlDoc.WriteElementString("cnt", Convert.ToString(t32));
                    if (this.reportContainers[i].flagTurnoverOverflow)
                        wrXmlDoc.WriteElementString("overflow", null);
                    wrXmlDoc.WriteEndElement();
                }
            }
            String signStr = GetSignaturString();
            // Unsigned reports leave Signature null, so the sig element is left out rather than
            // written empty.
            if (!String.IsNullOrEmpty(signStr))
                wrXmlDoc.WriteElementString("sig", signStr);
            wrXmlDoc.WriteEndElement();
            wrXmlDoc.Flush();
        }

        /// <summary>
        /// Writes the stored Base64 request and response of the last report to the encoded file.
        /// </summary>
        private void ExportXMLReport64()
        {
            wrXmlDoc64.WriteStartElement("reportEncoded");
            GetReportRequest();
            wrXmlDoc64.WriteElementString("reportRequest", GetReportRequest());
            wrXmlDoc64.WriteElementString("reportResponse", GetReportResponse());
            wrXmlDoc64.WriteEndElement();
            wrXmlDoc64.Flush();
        }

        public void ExportXMLTransaction()
        {
            // A null fileStream means the headers have not yet been written, so the first export
            // of either kind creates them.
            if (fileStream == null)
                CreateXMLHeaders();
            ExportXMLTransactionClearText();
            ExportXMLTransaction64();
        }

        public void ExportXMLReport()
        {
            if (fileStream == null)
                CreateXMLHeaders();
            ExportXMLReportClearText();
            ExportXMLReport64();
        }

        /// <summary>
        /// Does nothing unless the headers were created. Each writer first closes the open
        /// &lt;insika&gt; root and then the document, and is closed before its stream.
        /// </summary>
        public void CloseXMLFiles()
        {
            if (fileStream != null)
            {
                wrXmlDoc.WriteEndElement();
                wrXmlDoc.WriteEndDocument();
                wrXmlDoc.Flush();
                wrXmlDoc.Close();
                fileStream.Close();
                wrXmlDoc64.WriteEndElement();
                wrXmlDoc64.WriteEndDocument();
                wrXmlDoc64.Flush();
                wrXmlDoc64.Close();
                fileStream64.Close();
            }
        }

        /// <summary>
        /// Written once per file from CreateXMLHeaders; itemProfile is always the literal "1".
        /// </summary>
        protected void ExportXMLTimParams(XmlWriter pwrXmlDoc)
        {
            pwrXmlDoc.WriteStartElement("timParams");
            pwrXmlDoc.WriteElementString("timVersion", GetTIMVersion());
            pwrXmlDoc.WriteElementString("tpId", GetTaxPayerID());
            UInt32 t = GetTaxPayerIDCurrentNummer();
            pwrXmlDoc.WriteElementString("tpIdNo", Convert.ToString(t));
            pwrXmlDoc.WriteElementString("itemProfile", "1");
            pwrXmlDoc.WriteElementString("certificate", GetCertificateBase64String());
            pwrXmlDoc.WriteEndElement();
        }
    }
}
