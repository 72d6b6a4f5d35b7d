using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Threading;

using OutlookSyncDb.Common;
using OutlookSyncDb.Licensing;
using OutlookSyncDb.Log;
using OutlookSyncDb.LiveSync;

namespace OutlookSyncDb
{
    /// <summary>
    /// Der OutlookSyncDb-Dienst wird für das automatische Starten im Hintergrund und das Stoppen ausgeführt.
    /// </summary>
    public partial class OutlookSyncDbService : ServiceBase
    {
        private SyncTaskRunner? syncTaskRunner = null;
        private IContainer? components = null;
        private WebServer? webserver = null;
        /// <summary>
        /// Initialisiert eine neue Instanz des <see cref="OutlookSyncDbService"/>-Klasse.
        /// </summary>
        public OutlookSyncDbService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        [SuppressMessage("Minor Code Smell", "S1188:Lambdas should not have too many lines of code", Justification = "Invalid message")]
        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
            this.ServiceName = "OutlookSyncDbService";
        }

        /// <summary>
        /// Startet je nach Einstellungen den Fernstart-Webserver und die Live-Synchronisation, sofern die Lizenz ausreicht.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Must be set before AppSettings.Default is first read in the log call below.
            AppSettings.UseCommonSettings = true;
            LogWriter.Write("Dienst wird gestartet...", EventIdType.DienstGestarted, new NameValuePair("ThreadId", Thread.CurrentThread.ManagedThreadId), new NameValuePair("RemoteStartActivated", AppSettings.Default.ServiceSettings.RemoteStartActivated), new NameValuePair("LiveSyncActivated", AppSettings.Default.ServiceSettings.LiveSyncActivated));
            // Returning here leaves the service running with neither part started. Stop and Pause
            // stay harmless because both fields remain null and are called null-conditionally.
            if (!LicenseInfo.UniqueInstance.IsEnterpriseEdition)
            {
                LogWriter.Write("Die Lizenz ist nicht ausreichend! Das Starten des Dienstes wird abgebrochen!", EventIdType.LizenzFehler);
                return;
            }

            // The flags are read once at start; changes take effect only after a restart, apart
            // from the recheck in OnContinue.
            if (AppSettings.Default.ServiceSettings.RemoteStartActivated)
            {
                webserver = new WebServer();
                webserver.Listen();
            }

            if (AppSettings.Default.ServiceSettings.LiveSyncActivated)
            {
                syncTaskRunner = new SyncTaskRunner();
                syncTaskRunner.Start();
            }

            LogWriter.Write("Dienst gestartet.", EventIdType.DienstGestartetInfo, new NameValuePair("ThreadId", Thread.CurrentThread.ManagedThreadId));
        }

        /// <summary>
        /// Stoppt den Dienst, wenn der SyncTask stoppen signalisiert.
        /// </summary>
        protected override void OnStop()
        {
            LogWriter.Write("Dienst gestoppt.", EventIdType.DienstGestopptInfo, new NameValuePair("ThreadId", Thread.CurrentThread.ManagedThreadId));
            // The listener is shut down before the runner stops, so no remote start arrives while
            // sync work is stopping.
            webserver?.ShutDown();
            syncTaskRunner?.Stop();            
        }

        /// <summary>
        /// Pausiert den Dienst, wenn der SyncTask anhaltet signalisiert.
        /// </summary>
        protected override void OnPause()
        {
            // Pause shuts the web server down rather than suspending it; OnContinue calls Listen
            // again on the same instance.
            webserver?.ShutDown();
            syncTaskRunner?.Pause();
            base.OnPause();
        }

        /// <summary>
        /// Setzt den Dienst fort, wenn der SyncTask anhalten signalisiert.
        /// </summary>
        protected override void OnContinue()
        {
            // The licence is checked again on resume. If it fails, both parts stay paused, but
            // base.OnContinue still runs, so the service reports itself as running.
            if (!LicenseInfo.UniqueInstance.IsEnterpriseEdition)
            {
                LogWriter.Write("Die Lizenz ist nicht ausreichend! Das Starten des Dienstes wird abgebrochen!", EventIdType.LizenzFehler);
            }
            else
            { 
                // Only parts created in OnStart are resumed; enabling a flag while paused creates
                // nothing new.
                if (webserver != null && AppSettings.Default.ServiceSettings.RemoteStartActivated)
                {
                    webserver.Listen();
                }

                if (syncTaskRunner != null && AppSettings.Default.ServiceSettings.LiveSyncActivated)
                {
                    // After Pause the runner is resumed through Start, not a separate resume call.
                    syncTaskRunner.Start();
                }
            }
            
            base.OnContinue();
        }

        /// <summary>
        /// Bereinigen der verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen, andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                syncTaskRunner?.Dispose();
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        
    }
}
