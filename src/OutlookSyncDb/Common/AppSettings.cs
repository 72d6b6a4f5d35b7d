using System;
using System.IO;
using System.Xml.Serialization;

namespace OutlookSyncDb.Common
{
    /// <summary>
    /// Die Einstellungen der Anwendung, gelesen aus der Datei Settings.xml im Einstellungsordner.
    /// </summary>
    public class AppSettings
    {
        private static AppSettings? defaultSettings;

        /// <summary>
        /// Legt fest, ob der Einstellungsordner für alle Benutzer (true) oder der des Benutzers (false) gilt.
        /// </summary>
        public static bool UseCommonSettings { get; set; }

        /// <summary>
        /// Die Einstellungen, beim ersten Lesen aus der Datei geladen und danach behalten.
        /// </summary>
        public static AppSettings Default => defaultSettings ??= Load();

        /// <summary>
        /// Die Verbindungszeichenfolge der Datenbank.
        /// </summary>
        public string ConnectionString { get; set; } = "Host=localhost;Username=outlooksyncdb;Password=outlooksyncdb;Database=outlooksyncdb";

        /// <summary>
        /// Die Einstellungen des Dienstes.
        /// </summary>
        public ServiceSettings ServiceSettings { get; set; } = new ServiceSettings();

        private static AppSettings Load()
        {
            var folder = Environment.GetFolderPath(UseCommonSettings ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.ApplicationData);
            var file = Path.Combine(folder, Constants.AppName, "Settings.xml");
            if (!File.Exists(file))
            {
                return new AppSettings();
            }

            using var stream = File.OpenRead(file);
            return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(stream);
        }
    }
}
