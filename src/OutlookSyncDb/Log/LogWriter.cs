using System;
using System.Diagnostics;
using System.Linq;

using OutlookSyncDb.Common;

namespace OutlookSyncDb.Log
{
    /// <summary>
    /// Schreibt Einträge in das Windows-Ereignisprotokoll unter der Quelle des Dienstes.
    /// </summary>
    public static class LogWriter
    {
        /// <summary>
        /// Schreibt eine Meldung mit den angehängten Werten, je Wert eine Zeile <c>Name=Wert</c>.
        /// </summary>
        public static void Write(string message, EventIdType eventId, params NameValuePair[] values)
        {
            var text = message + string.Concat(values.Select(value => Environment.NewLine + value));
            var type = eventId.ToString().EndsWith("Fehler") ? EventLogEntryType.Error : EventLogEntryType.Information;
            EventLog.WriteEntry(Constants.ServiceName, text, type, (int)eventId);
        }
    }
}
