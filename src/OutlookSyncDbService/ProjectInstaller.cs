using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace OutlookSyncDbService
{
    /// <summary>
    /// Wird ausgeführt, wenn die MSI mit der Kommandozeile aufgerufen wird.
    /// </summary>
    [SuppressMessage("Minor Code Smell", "S3453:Classes should not have only \"private\" constructors", Justification = "The compiler does not find any references to the class (because its automatically generated)")]
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        /// <summary>
        /// Wrapper to include Windows Handle for simplified UI output
        /// </summary>
        public class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            private readonly IntPtr _hwnd;
            /// <summary>
            /// Wrapper
            /// </summary>
            public WindowWrapper(IntPtr handle)
            {
                _hwnd = handle;
            }

            /// <summary>
            /// Returns the wrapped window handle
            /// </summary>
            public IntPtr Handle => _hwnd;
        }

        private IContainer components;

        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="ProjectInstaller"/>-Klasse.
        /// </summary>
        public ProjectInstaller()
        {
            InitializeComponent();
            // Set after InitializeComponent so these values replace the designer's ServiceName
            // "RmLvSyncSvc"; the installed name then comes from Constants.ServiceName.
            serviceInstaller1.DisplayName = OutlookSyncDb.Common.Constants.AppName + " - Dienst";
            serviceInstaller1.Description = "Stellt den Fernstart- und Live Synchronisationsdienst zur Verfügung.";
            serviceInstaller1.ServiceName = OutlookSyncDb.Common.Constants.ServiceName;
        }

        /// <summary>
        /// Ermittelt das Hauptfenster des über das MSI-Kommandozeilenargument /PID=? übergebenen Prozesses.
        /// </summary>
        private WindowWrapper? getWindowWrapper()
        {
            try
            {
                // Any failure, such as a missing or non-numeric PID or an exited process, yields
                // null. A process with no main window still returns a wrapper, holding
                // IntPtr.Zero.
                return new WindowWrapper(Process.GetProcessById(Convert.ToInt32(Context.Parameters["PID"])).MainWindowHandle);
                
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Dient zum setzen des Benutzerkontos
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventarg</param>
        private void serviceProcessInstaller1_BeforeInstall(object sender, InstallEventArgs e)
        {
            // abfragen des Fensters, der MessageBox
            var hwnd = getWindowWrapper();
            try
            {
                // Missing parameters leave the account null. Errors are only shown when an owner
                // window was found; otherwise they are swallowed and installation continues with
                // whatever account was set.
                serviceProcessInstaller1.Username = Context.Parameters["USERNAME"];
                serviceProcessInstaller1.Password = Context.Parameters["PASSWORD"];
            }
            catch(Exception ex)
            {
                // Without a window the installer is taken to run unattended, so no dialog is
                // raised that could block it.
                if (hwnd != null)
                {
                    // Setzen des Besitzerfensters, wenn wir im UI-Modus sind sonst keine Ausgabe.
                    MessageBox.Show(hwnd, ex.Message, "Fehler!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Bereinigen der verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen, andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        [SuppressMessage("Minor Code Smell", "S1188:Lambdas should not have too many lines of code", Justification = "Suppress message invalid")]
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceProcessInstaller1.BeforeInstall += serviceProcessInstaller1_BeforeInstall;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.ServiceName = "RmLvSyncSvc";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        #endregion
    }
}
