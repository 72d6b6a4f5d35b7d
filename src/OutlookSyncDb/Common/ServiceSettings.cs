namespace OutlookSyncDb.Common
{
    /// <summary>
    /// Die Einstellungen, mit denen der Dienst seine Teile startet.
    /// </summary>
    public class ServiceSettings
    {
        /// <summary>
        /// Startet den Fernstart-Webserver.
        /// </summary>
        public bool RemoteStartActivated { get; set; }

        /// <summary>
        /// Startet die Live-Synchronisation.
        /// </summary>
        public bool LiveSyncActivated { get; set; }

        /// <summary>
        /// Der Port, auf dem der Fernstart-Webserver lauscht.
        /// </summary>
        public int RemoteStartPort { get; set; } = 8080;

        /// <summary>
        /// Der Abstand der Live-Synchronisationen in Sekunden.
        /// </summary>
        public int LiveSyncInterval { get; set; } = 60;
    }
}
