/*
 * Hosts the process as a Windows service: Main passes one OutlookSyncDbService to ServiceBase.Run,
 * which blocks while the service control manager sends start, stop, pause and continue requests to
 * that instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;

namespace OutlookSyncDb
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt der Anwendung.
        /// </summary>
        [SuppressMessage("Roslynator", "RCS1163:Unused parameter", Justification = "Entrypoint - cannot be deleted manually")]
        [SuppressMessage("Usage", "S2325:Methods and properties that don't access instance data should be static", Justification = "Entrypoint - cannot be static")]
        [SuppressMessage("Design", "CC0091:Use static method", Justification = "Entrypoint - cannot be static")]
        private static void Main()
        {
            // The array form allows several services in one process; here it holds just one.
            ServiceBase.Run(new ServiceBase[]
            {
                new OutlookSyncDbService()
            });
        }
    }
}
