using System;
using System.Net;
using System.Text;

using OutlookSyncDb.Common;
using OutlookSyncDb.LiveSync;
using OutlookSyncDb.Log;

namespace OutlookSyncDb
{
    /// <summary>
    /// Der Fernstart-Webserver: jede Anfrage startet die Synchronisation einmal.
    /// </summary>
    public class WebServer
    {
        private HttpListener? listener;

        /// <summary>
        /// Beginnt auf dem RemoteStartPort zu lauschen und zu antworten.
        /// </summary>
        public void Listen()
        {
            // A closed listener can't be started again, so each Listen opens a new one.
            listener = new HttpListener();
            listener.Prefixes.Add($"http://+:{AppSettings.Default.ServiceSettings.RemoteStartPort}/");
            listener.Start();
            listener.BeginGetContext(OnRequest, listener);
        }

        /// <summary>
        /// Beendet das Lauschen; Listen kann danach wieder aufgerufen werden.
        /// </summary>
        public void ShutDown()
        {
            listener?.Close();
            listener = null;
        }

        private void OnRequest(IAsyncResult result)
        {
            var current = (HttpListener)result.AsyncState;
            try
            {
                var context = current.EndGetContext(result);
                current.BeginGetContext(OnRequest, current);
                Answer(context.Response);
            }
            catch (Exception ex) when (ex is ObjectDisposedException || ex is HttpListenerException)
            {
                // The listener was shut down while it waited, or the client went away.
            }
        }

        private static void Answer(HttpListenerResponse response)
        {
            string text;
            try
            {
                text = new SyncTask().Run() + " Kontakte synchronisiert.";
            }
            catch (Exception ex)
            {
                LogWriter.Write("Der Fernstart ist fehlgeschlagen.", EventIdType.SynchronisationFehler, new NameValuePair("Fehler", ex.Message));
                response.StatusCode = 500;
                text = ex.Message;
            }

            response.Close(Encoding.UTF8.GetBytes(text), false);
        }
    }
}
