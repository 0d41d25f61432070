/*
 * Builds a tax-data export bundle under the user's Documents folder and returns the path of a zip
 * of it. CreateGobdExport first makes sure the GoBD-Export subfolder exists. It then fills the
 * folder with INDEX.xml, built from a template next to the assembly, and the DTD that goes with
 * it. Seven tables are dumped as semicolon-separated CSV files, and the folder is compressed. The
 * instance CreateXml and CreateDirectory work with a different subfolder name, GDBdU-Export, and
 * CreateGobdExport does not call them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using LorsaLio.Data.DbAdapter;
using LorsaLio.Utility;
using IxnoNo;

namespace LorsaLio.Module
{
    public class FiscalReportModule
    {
        /// <summary>
        /// Creates the GoBD-Export subfolder below dir if it is missing. Any exception is
        /// swallowed, so a failure only shows up when later steps write into the folder.
        /// </summary>
        private static void CheckDirectory(string dir)
        {
            try
            {
                // This reassignment is local, so callers still hold the parent path and append the
                // subfolder name themselves.
                dir = dir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar;
                if (Directory.Exists(dir))
                    return;

                Directory.CreateDirectory(dir);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static string CreateGobdExport()
        {
            // One adapter serves all seven table queries.
            var adapter = new DataTableDbAdapter(Constants.MySqlConnection);

            var exportDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "BlitzKasseDownloads";
            // Must run before CreateXml and the CSV writes, because they write into the subfolder
            // without creating it.
            CheckDirectory(exportDir);
            CreateXml(exportDir);
            // Each table is dumped whole with SELECT * into a file named schema.table.csv, using
            // ';' as separator and the encoding from Utf8.
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "settings.tbl_categories.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_categories"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "settings.tbl_personal.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_personal"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "settings.tbl_products.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_products"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "settings.tbl_tax.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM settings.tbl_tax"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "storage.tbl_paymentreceipts.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentreceipts"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "storage.tbl_paymentproducts.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_paymentproducts"), ';');
            CsvUtility.WriteToCsv(Utf8,
                exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar + "storage.tbl_zpayment.csv",
                adapter.GetDataTableFromQueryStandard("SELECT * FROM storage.tbl_zpayment"), ';');
            // The zip sits beside the GoBD-Export subfolder, not inside it, so it is not packed
            // into itself.
            var resultFile = exportDir + Path.DirectorySeparatorChar + "GoBD.zip";
            // Compression failures reach the caller unchanged, and no path is returned.
            try
            {
                CompressionUtility.CreateSample(resultFile, null,
                    exportDir + Path.DirectorySeparatorChar + "GoBD-Export" + Path.DirectorySeparatorChar);
            }
            catch (Exception)
            {
                throw;
            }

            return resultFile;
        }

        /// <summary>
        /// Loads the template INDEX.xml as text and blanks the firm name and address placeholders.
        /// It puts the current Unix timestamp in place of the export date, re-parses the text and
        /// saves it into the GoBD-Export subfolder, then copies the DTD next to it. Paths are
        /// joined with hard-coded backslashes.
        /// </summary>
        private static void CreateXml(string outputDir)
        {
            string strAppDir = AssemblyDirectory;
            var strWebPath = GetXmlAsString(strAppDir + "\\Data\\Templates\\GDPdU\\INDEX.xml");
            strWebPath = strWebPath.Replace("[FIRMSNAME]", "");
            strWebPath = strWebPath.Replace("[FIRMSADRESS]", "");
            strWebPath = strWebPath.Replace("[EXPORTDATE]", DateUtility.ConvertToUnixTimestamp(Date).ToString());
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps the DTD referenced by the template from being fetched while
            // parsing.
            doc.XmlResolver = null;
            // Re-parsing checks that the text is still well-formed XML after the substitutions,
            // before it is saved.
            doc.LoadXml(strWebPath);
            doc.Save(outputDir + "\\GoBD-Export\\INDEX.xml");


            // Overwrite is true, so repeated exports replace the previous DTD copy instead of
            // throwing.
            File.Copy(strAppDir + "\\DATA\\Templates\\GDPdU\\gdpdu-01-08-2002.dtd",
                outputDir + "\\GoBD-Export\\" + "\\gdpdu-01-08-2002.dtd", true);
        }

        /// <summary>
        /// Produces the same INDEX.xml and DTD as the static overload, but in a GDBdU-Export
        /// subfolder, and only when external is true; otherwise it does nothing.
        /// </summary>
        private void CreateXml(string outputDir, bool external)
        {
            if (external)
            {
                string strAppDir = AssemblyDirectory;
                var strWebPath = GetXmlAsString(strAppDir + "\\Data\\Templates\\GDPdU\\INDEX.xml");
                strWebPath = strWebPath.Replace("[FIRMSNAME]", "");
                strWebPath = strWebPath.Replace("[FIRMSADRESS]", "");
                strWebPath = strWebPath.Replace("[EXPORTDATE]", DateUtility.ConvertToUnixTimestamp(Date).ToString());
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(strWebPath);
                doc.Save(outputDir + "\\GDBdU-Export\\INDEX.xml");


                File.Copy(strAppDir + "\\DATA\\Templates\\GDPdU\\gdpdu-01-08-2002.dtd",
                    outputDir + "\\GDBdU-Export\\" + "\\gdpdu-01-08-2002.dtd", true);
            }
        }

        /// <summary>
        /// When dir is blank, it falls back to the user profile and creates GDBdU-Export there. It
        /// then rewrites dir to a timestamped path that it does not create; with timestamp 12345
        /// the result is "&lt;profile&gt;\GDBdU-Export - 12345\". Otherwise it creates the
        /// subfolder below dir and returns false if that throws.
        /// </summary>
        private static bool CreateDirectory(ref string dir, double timestamp)
        {
            if (string.IsNullOrWhiteSpace(dir))
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                Directory.CreateDirectory(dir + "\\GDBdU-Export\\");
                dir = dir + "\\GDBdU-Export - " + timestamp.ToString() + "\\";

                return true;
            }

            try
            {
                Directory.CreateDirectory(dir + "\\GDBdU-Export\\");
                return true;
            }
            catch (Exception)
            {
                // ignored
                return false;
            }
        }


        public static string AssemblyDirectory
        {
            get
            {
                var codeBase = Assembly.GetExecutingAssembly().CodeBase;
                var uri = new UriBuilder(codeBase);
                var path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Loads the file without resolving external references and returns its serialized text,
        /// which CreateXml patches by plain string replacement.
        /// </summary>
        public static string GetXmlAsString(string xmlPath)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlPath);

            var stringWriter = new StringWriter();
            var xmlTextWriter = new XmlTextWriter(stringWriter);
            doc.WriteTo(xmlTextWriter);

            return stringWriter.ToString();
        }

        public static DateTime Date
        {
            // Read afresh on each access, so every use gets the current local time.
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Despite its name, this returns the windows-1250 code page encoding, and every CSV in the
        /// export is written with it.
        /// </summary>
        public static Encoding Utf8
        {
            get { return Encoding.GetEncoding("windows-1250"); }
        }
    }
}
