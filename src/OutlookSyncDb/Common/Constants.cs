namespace OutlookSyncDb.Common
{
    /// <summary>
    /// Feste Namen der Anwendung und des Dienstes.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Der Name der Anwendung und ihres Einstellungsordners.
        /// </summary>
        public const string AppName = "OutlookSyncDb";

        /// <summary>
        /// Der Name des Dienstes und seiner Ereignisquelle.
        /// </summary>
        public const string ServiceName = "OutlookSyncDbService";
    }
}
