using System;
using System.Threading;

using OutlookSyncDb.Common;
using OutlookSyncDb.Log;

namespace OutlookSyncDb.LiveSync
{
    /// <summary>
    /// Führt die Live-Synchronisation sofort und dann in festem Abstand aus.
    /// </summary>
    public class SyncTaskRunner : IDisposable
    {
        private readonly Timer timer;
        private readonly object runLock = new object();
        private bool active;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SyncTaskRunner"/>-Klasse.
        /// </summary>
        public SyncTaskRunner()
        {
            timer = new Timer(_ => RunOnce());
        }

        /// <summary>
        /// Synchronisiert sofort und danach alle LiveSyncInterval Sekunden.
        /// </summary>
        public void Start()
        {
            active = true;
            timer.Change(TimeSpan.Zero, TimeSpan.FromSeconds(AppSettings.Default.ServiceSettings.LiveSyncInterval));
        }

        /// <summary>
        /// Hält die Synchronisation an, bis Start wieder aufgerufen wird.
        /// </summary>
        public void Pause()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            // Taking the lock also waits for a running synchronisation to end.
            lock (runLock)
            {
                active = false;
            }
        }

        /// <summary>
        /// Stoppt die Synchronisation und wartet, bis eine laufende endet.
        /// </summary>
        public void Stop() => Pause();

        /// <summary>
        /// Gibt den Zeitgeber frei.
        /// </summary>
        public void Dispose() => timer.Dispose();

        private void RunOnce()
        {
            lock (runLock)
            {
                if (!active)
                {
                    return;
                }

                try
                {
                    new SyncTask().Run();
                }
                catch (Exception ex)
                {
                    LogWriter.Write("Die Live-Synchronisation ist fehlgeschlagen.", EventIdType.SynchronisationFehler, new NameValuePair("Fehler", ex.Message));
                }
            }
        }
    }
}
