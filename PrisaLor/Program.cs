using System;
using System.IO;
using System.Threading;
using IxnoNo;
using LorsaLio.Data.DbAdapter;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PrisaLor.Model;
using PrisaLor.Module;

namespace PrisaLor
{
    /// <summary>
    /// Der Kassenserver PrisaLor.exe: liest die Einstellungen (kasse.settings.json neben der exe oder die als
    /// erstes Argument genannte Datei), legt beim ersten Start das Datenbankschema an, lädt die Konfiguration
    /// und startet den Webdienst (Nancy-Module, SignalR-Hubs) auf dem eingestellten Port, 8001 ohne Angabe.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Kasse freigeschaltet oder im Demozeitraum; gesetzt vom LicenseModule.
        /// </summary>
        public static bool Active { get; set; }

        public static ServerSettings Settings { get; private set; } = new ServerSettings();

        public static void Main(string[] args)
        {
            var settingsFile = args.Length > 0
                ? Path.GetFullPath(args[0])
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.SettingsFileName);
            Settings = JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(settingsFile));
            Constants.MySqlConnection = Settings.MySqlConnection;

            // Erster Start: Datenbanken und Tabellen anlegen; die Migrationen laufen bei jedem Start
            if (!SchemaExists())
            {
                DatabaseCreationModule.CreateDefaultSchemaAsync().Wait();
            }
            SettingsDbAdapter.UpdateDatabase();
            InstallTemplates();

            Console.WriteLine("Konfiguration geladen, Edition: '" + SessionDispatcher.SharedSession.CurrentConfig.SoftwareEdition + "'");
            // Stammdaten einmal laden: die Office-Module ergänzen diese Listen danach nur noch um das Gespeicherte
            var shared = SessionDispatcher.SharedSession;
            GC.KeepAlive(new object[] { shared.Categories, shared.Products, shared.Additions, shared.Supplements, shared.Discounts, shared.TaxRates, shared.Areas, shared.Levels, shared.LevelDetails });

            // Start() erzeugt jedes Modul einmal: der Konstruktor des LicenseModule wertet Lizenz und Demo aus
            using (var host = Startup.Start(Settings.Port))
            {
                Console.WriteLine($"PrisaLor läuft auf Port {Settings.Port}, aktiv: {Active}");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// Druckvorlagen, die mit dem Programm kommen (Templates neben der exe), nach ~/BlitzKasseSettings/Templates,
        /// wo TemplateParser sie liest; vorhandene Vorlagen bleiben unverändert.
        /// </summary>
        private static void InstallTemplates()
        {
            var target = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "BlitzKasseSettings", "Templates");
            Directory.CreateDirectory(target);
            foreach (var template in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates")))
            {
                var file = Path.Combine(target, Path.GetFileName(template));
                if (!File.Exists(file)) File.Copy(template, file);
            }
        }

        private static bool SchemaExists()
        {
            using (var connection = new MySqlConnection(Constants.MySqlConnection))
            using (var command = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = 'settings'", connection))
            {
                connection.Open();
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }
    }

    /// <summary>
    /// Inhalt von kasse.settings.json
    /// </summary>
    public class ServerSettings
    {
        public string MySqlConnection { get; set; }

        public int Port { get; set; } = 8001;

        /// <summary>
        /// Adresse des Lizenzservers (PhoneHome, Online-Aktivierung, DATEV-Lizenz)
        /// </summary>
        public string LicenseServer { get; set; }

        /// <summary>
        /// Rechner des Geräte-Listeners (:8005) für Aufrufe mit ?local=true
        /// </summary>
        public string DeviceListenerHost { get; set; } = "localhost";
    }
}
