/*
 * Exports a fixed list of settings and storage database tables as semicolon-separated CSV files
 * into a GDBdU-Export folder. Alongside them it writes an INDEX.xml built from a template and its
 * DTD, then tries to pack the folder into GOBD.zip. Each constructor runs the whole export in a
 * set order. It creates the folder first, because the XML save and every CSV write expect
 * GDBdU-Export to exist, and it zips last so the archive sees all files. Directory, XML and CSV
 * errors propagate out of the constructor, while archive errors are swallowed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using GarnoFen.Data.DbAdapter;
using GarnoFen.Utility;
using IxnoNo;
using ICSharpCode.SharpZipLib.Zip;

namespace GarnoFen.Module
{
    public class FiscalReportModule
    {

        /// <summary>
        /// Reached by new FiscalReportModule() or with two arguments. A call with one string binds
        /// to the other constructor, because C# prefers the overload that needs no default values.
        /// Here toDirectory is relative to AssemblyDirectory.
        /// </summary>
        public FiscalReportModule(string toDirectory = @"Content\Temp\Fiscal\", string pwd = "")
        {
            double timeStampCreated = DateUtility.ConvertToUnixTimestamp(Date);
            // AssemblyDirectory has no trailing separator, so this backslash joins the two; the
            // default becomes \Content\Temp\Fiscal\ under the assembly folder.
            toDirectory = @"\" + toDirectory;
            string fullDirectory = AssemblyDirectory + toDirectory;
            // fullDirectory is never blank here, so CreateDirectory only creates its GDBdU-Export
            // subfolder.
            CreateDirectory(ref fullDirectory, timeStampCreated);
            // The archive base is derived apart from the CSV base: the raw CodeBase path with
            // slashes turned into backslashes and the literal, case-sensitive text \GarnoFen.DLL
            // cut out.
            string exportDir =
                new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath.Replace("/", "\\").Replace("\\GarnoFen.DLL", "");
            DataTableDbAdapter dbAdapter = new DataTableDbAdapter(Constants.MySqlConnection);
            // This overload prefixes outputDir with AssemblyDirectory itself.
            CreateXml(toDirectory);

            //settings.tbl_categories
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\settings.tbl_categories.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_categories"), ';');
            //settings.tbl_personal
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\settings.tbl_personal.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_personal"), ';');
            //settings.tbl_products
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\settings.tbl_products.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_products"), ';');
            //settings.tbl_tax
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\settings.tbl_tax.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_tax"), ';');
            //storage.tbl_paymentreceipts
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\storage.tbl_paymentreceipts.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentreceipts"), ';');
            //storage.tbl_paymentproducts
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\storage.tbl_paymentproducts.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentproducts"), ';');
            //storage.tbl_zpayment
            CsvUtility.WriteToCsv(Utf8, AssemblyDirectory + toDirectory + @"\GDBdU-Export\storage.tbl_zpayment.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_zpayment"), ';');

            //Zip-Dateien
            try
            {
                // A blank or whitespace password is passed as null. Any exception from
                // CreateSample is discarded, leaving the CSV and XML files in place.
                CompressionUtility.CreateSample(exportDir + toDirectory + "GOBD.zip", String.IsNullOrWhiteSpace(pwd) ? null : pwd,
                    exportDir + toDirectory + @"\GDBdU-Export\");
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Here toDirectory is a full path. A blank value is replaced, through ref, with a
        /// timestamped folder in the user profile, and all later paths follow it.
        /// </summary>
        public FiscalReportModule(string toDirectory)
        {
            // pwd stays empty, so the archive call always gets a null password.
            string pwd = string.Empty;
            double timeStampCreated = DateUtility.ConvertToUnixTimestamp(Date);
            CreateDirectory(ref toDirectory, timeStampCreated);
            string exportDir =
                new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath.Replace("/", "\\").Replace("\\GarnoFen.DLL", "");
            DataTableDbAdapter dbAdapter = new DataTableDbAdapter(Constants.MySqlConnection);
            // The external flag makes CreateXml use toDirectory as given.
            CreateXml(toDirectory, true);

            //settings.tbl_categories
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\settings.tbl_categories.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_categories"), ';');
            //settings.tbl_personal
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\settings.tbl_personal.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_personal"), ';');
            //settings.tbl_products
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\settings.tbl_products.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_products"), ';');
            //settings.tbl_tax
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\settings.tbl_tax.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_tax"), ';');
            //storage.tbl_paymentreceipts
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\storage.tbl_paymentreceipts.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentreceipts"), ';');
            //storage.tbl_paymentproducts
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\storage.tbl_paymentproducts.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentproducts"), ';');
            //storage.tbl_zpayment
            CsvUtility.WriteToCsv(Utf8, toDirectory + @"\GDBdU-Export\storage.tbl_zpayment.csv",
                dbAdapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_zpayment"), ';');

            //Zip-Dateien
            try
            {
                // Plain concatenation. A toDirectory of C:\out yields C:\outGOBD.zip next to the
                // folder, while C:\out\ puts the archive inside it. The blank-path fallback
                // already ends in a backslash.
                CompressionUtility.CreateSample(toDirectory + "GOBD.zip", String.IsNullOrWhiteSpace(pwd) ? null : pwd,
                    toDirectory + @"\GDBdU-Export\");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the INDEX.xml template: the firm name and address placeholders become empty, and
        /// the export date becomes a Unix timestamp read afresh from Date. The text is then parsed
        /// and saved. outputDir must start with a separator because it is appended straight to
        /// AssemblyDirectory.
        /// </summary>
        private void CreateXml(string outputDir)
        {
            string modulDir = AssemblyDirectory;
            string xmlAsString = GetXmlAsString(modulDir + @"\Data\Templates\GDPdU\INDEX.xml");
            xmlAsString = xmlAsString.Replace("[FIRMSNAME]", "");
            xmlAsString = xmlAsString.Replace("[FIRMSADRESS]", "");
            xmlAsString = xmlAsString.Replace("[EXPORTDATE]", DateUtility.ConvertToUnixTimestamp(Date).ToString());
            XmlDocument doc = new XmlDocument();
            // With XmlResolver null, the template's DTD reference is not fetched while parsing.
            doc.XmlResolver = null;
            doc.LoadXml(xmlAsString);
            doc.Save(modulDir + outputDir + "\\GDBdU-Export\\INDEX.xml");
            // The DTD is copied next to INDEX.xml, overwriting an earlier copy.
            File.Copy(modulDir + @"\DATA\Templates\GDPdU\gdpdu-01-08-2002.dtd", modulDir + outputDir + "\\GDBdU-Export\\" + @"\gdpdu-01-08-2002.dtd", true);
        }

        /// <summary>
        /// Same steps as the other overload, but outputDir is used as an absolute path; with
        /// external false nothing happens.
        /// </summary>
        private void CreateXml(string outputDir, bool external)
        {
            if (external)
            {
                string modulDir = AssemblyDirectory;
                string xmlAsString = GetXmlAsString(modulDir + @"\Data\Templates\GDPdU\INDEX.xml");
                xmlAsString = xmlAsString.Replace("[FIRMSNAME]", "");
                xmlAsString = xmlAsString.Replace("[FIRMSADRESS]", "");
                xmlAsString = xmlAsString.Replace("[EXPORTDATE]", DateUtility.ConvertToUnixTimestamp(Date).ToString());
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xmlAsString);
                doc.Save(outputDir + @"\GDBdU-Export\INDEX.xml");
                File.Copy(modulDir + @"\DATA\Templates\GDPdU\gdpdu-01-08-2002.dtd", outputDir + @"\GDBdU-Export\"
                          + @"\gdpdu-01-08-2002.dtd", true);
            }
        }

        /// <summary>
        /// Ensures dir\GDBdU-Export exists. A null or whitespace dir is replaced through ref with
        /// &lt;user profile&gt;\GDBdU-Export - &lt;timestamp&gt;\. That branch sits outside the
        /// try, so its errors propagate, while for a given dir any failure returns false.
        /// </summary>
        private static bool CreateDirectory(ref string dir, double timestamp)
        {
            if (string.IsNullOrWhiteSpace(dir))
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                dir = dir + @"\GDBdU-Export - " + timestamp + @"\";
                Directory.CreateDirectory(dir + @"\GDBdU-Export\");
                return true;
            }
            try
            {
                Directory.CreateDirectory(dir + @"\GDBdU-Export\");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Folder of the executing assembly taken from its CodeBase URI. Escapes such as %20 are
        /// decoded to spaces, and the result has no trailing separator.
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Parses the file and writes it back to a string, so a template that is not well-formed
        /// throws here before any placeholder is replaced.
        /// </summary>
        public static string GetXmlAsString(string xmlPath)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);
            var sb = new StringWriter();
            var tw = new XmlTextWriter(sb);
            doc.WriteTo(tw);
            return sb.ToString();
        }

        /// <summary>
        /// Each read returns the current local time, so the constructor's timestamp and the
        /// INDEX.xml export date come from separate reads and can differ.
        /// </summary>
        public DateTime Date => DateTime.Now;

        /// <summary>
        /// Returns the windows-1250 code page; every CSV file is written with it.
        /// </summary>
        public Encoding Utf8 => Encoding.GetEncoding("windows-1250");
    }
}
