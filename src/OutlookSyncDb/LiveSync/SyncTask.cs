using System.Linq;

using Microsoft.Office.Interop.Outlook;
using Npgsql;

using OutlookSyncDb.Common;

namespace OutlookSyncDb.LiveSync
{
    /// <summary>
    /// Überträgt die Kontakte der Datenbank in den Kontakteordner von Outlook.
    /// </summary>
    public class SyncTask
    {
        // The live sync and a remote start may meet; only one of them runs at a time.
        private static readonly object RunLock = new object();

        /// <summary>
        /// Schreibt jede Zeile der Tabelle contacts in den Kontakt, dessen User1 ihre id hält, sonst in einen neuen.
        /// </summary>
        /// <returns>Die Anzahl der synchronisierten Zeilen.</returns>
        public int Run()
        {
            lock (RunLock)
            {
                var items = new Application().GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items;
                using var connection = new NpgsqlConnection(AppSettings.Default.ConnectionString);
                connection.Open();
                using var command = new NpgsqlCommand("SELECT id, full_name, email FROM contacts", connection);
                using var reader = command.ExecuteReader();
                // The folder is read once, not once a row.
                var existing = items.OfType<ContactItem>().ToLookup(item => item.User1);
                var count = 0;
                while (reader.Read())
                {
                    var id = reader["id"].ToString();
                    var contact = existing[id].FirstOrDefault() ?? (ContactItem)items.Add(OlItemType.olContactItem);
                    contact.User1 = id;
                    contact.FullName = reader["full_name"] as string;
                    contact.Email1Address = reader["email"] as string;
                    contact.Save();
                    count++;
                }

                return count;
            }
        }
    }
}
