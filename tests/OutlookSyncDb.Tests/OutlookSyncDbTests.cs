/*
 * Tests run the service, installer, web server, live sync runner and sync task against the
 * contacts table at AppSettings.Default.ConnectionString. They read results back from the contacts
 * folder, which every new Application shares, and from the Windows Application event log. The
 * cached settings, that folder and the log are shared by all tests, so the tests depend on running
 * one after another. Polling helpers wait for background work to show up instead of sleeping for a
 * fixed time.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

using Microsoft.Office.Interop.Outlook;
using Npgsql;
using OutlookSyncDb.Common;
using OutlookSyncDb.LiveSync;
using OutlookSyncDb.Log;
using Xunit;

namespace OutlookSyncDb.Tests
{
    // One class: xunit runs its tests one after another, as the shared settings need.
    public class OutlookSyncDbTests
    {
        private sealed class TestService : OutlookSyncDbService
        {
            /// <summary>
            /// Calls the lifecycle methods in the order the service controller would: start, pause,
            /// continue, the given action while the service runs, then stop.
            /// </summary>
            public void Run(Action whileRunning)
            {
                OnStart(Array.Empty<string>());
                OnPause();
                OnContinue();
                whileRunning();
                OnStop();
            }
        }

        /// <summary>
        /// Runs before each test. AppSettings.Default is cached, so the one-second interval set
        /// here stays in force for every later runner in the process.
        /// </summary>
        public OutlookSyncDbTests()
        {
            AppSettings.Default.ServiceSettings.LiveSyncInterval = 1;
            Execute("TRUNCATE contacts");
        }

        [Fact]
        public void StartWithRefusedLicenceLogsTheRefusalAndStartsNeitherPart()
        {
            // With remote start switched on, the WebException below shows that the refused start
            // left no listener behind.
            AppSettings.Default.ServiceSettings.RemoteStartActivated = true;
            // Only the entries written after this count are checked, because the log keeps entries
            // from earlier runs.
            var before = LogEntries().Length;

            new TestService().Run(() => Assert.Throws<WebException>(() => RemoteStart()));

            var entries = LogEntries().Skip(before).ToArray();
            Assert.StartsWith("1000 Information: Dienst wird gestartet...", entries[0]);
            Assert.Contains("RemoteStartActivated=True", entries[0]);
            Assert.Equal("2000 Error: Die Lizenz ist nicht ausreichend! Das Starten des Dienstes wird abgebrochen!", entries[1]);
            // After the start entry and the refusal, exactly one more licence error and the stop
            // information must follow; Split keeps only the id and type.
            Assert.Equal(new[] { "2000 Error", "1002 Information" }, entries.Skip(2).Select(entry => entry.Split(':')[0]));
        }

        [Fact]
        public void InstallerInstallsTheServiceUnderTheAccountGivenOnTheCommandLine()
        {
            using var installer = new global::OutlookSyncDbService.ProjectInstaller { Context = new InstallContext() };
            installer.Context.Parameters["USERNAME"] = @"DOMAIN\user";
            installer.Context.Parameters["PASSWORD"] = "secret";
            var processInstaller = installer.Installers.OfType<ServiceProcessInstaller>().Single();

            // OnBeforeInstall is protected, so reflection calls it with a null saved state.
            typeof(Installer).GetMethod("OnBeforeInstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(processInstaller, new object[] { null });

            Assert.Equal(Constants.ServiceName, installer.Installers.OfType<ServiceInstaller>().Single().ServiceName);
            Assert.Equal((@"DOMAIN\user", "secret"), (processInstaller.Username, processInstaller.Password));
        }

        [Fact]
        public void RemoteStartSynchronisesTheContactsAndListensAgainAfterShutDown()
        {
            var first = Insert("Anna Alt");
            var second = Insert("Bernd Berg");
            var server = new WebServer();

            server.Listen();
            Assert.Equal((HttpStatusCode.OK, "2 Kontakte synchronisiert."), RemoteStart());
            Assert.Equal(("Anna Alt", "Anna Alt@example.org"), (Contacts(first).Single().FullName, Contacts(first).Single().Email1Address));
            Assert.Single(Contacts(second));

            server.ShutDown();
            // With no listener the request gets no response, so RemoteStart lets the WebException
            // through.
            Assert.Throws<WebException>(() => RemoteStart());
            // Listen must work again after ShutDown, because each call opens a new listener.
            server.Listen();
            Assert.Equal(HttpStatusCode.OK, RemoteStart().Status);
            server.ShutDown();
        }

        [Fact]
        public void LiveSyncRunsAtOnceAndAtTheIntervalButNotWhilePaused()
        {
            var first = Insert("Carla Crull");
            using var runner = new SyncTaskRunner();

            runner.Start();
            Assert.True(Arrives(first));
            // Pause waits for a running sync to end, so the row inserted next can only arrive
            // after Start.
            runner.Pause();
            var second = Insert("Dieter Dorn");
            // Waits the full five seconds of polling and must see nothing arrive.
            Assert.False(Arrives(second));
            runner.Start();
            Assert.True(Arrives(second));
            runner.Stop();
        }

        [Fact]
        public void AChangedRowUpdatesItsContactInsteadOfAddingAnother()
        {
            var id = Insert("Emil Eck");
            new SyncTask().Run();
            Execute("UPDATE contacts SET full_name = @name WHERE id = @id", "Emil Eckert", id);

            // The table holds one row, and the contact found by its User1 is rewritten, so Single
            // still holds.
            Assert.Equal(1, new SyncTask().Run());
            Assert.Equal("Emil Eckert", Contacts(id).Single().FullName);
        }

        [Fact]
        public void AnUnreachableDatabaseAnswers500AndTheRunnerLogsAndGoesOn()
        {
            var connectionString = AppSettings.Default.ConnectionString;
            var id = Insert("Frieda Fink");
            var server = new WebServer();
            using var runner = new SyncTaskRunner();
            var before = LogEntries().Length;
            try
            {
                // Port 1 makes every open fail. SyncTask reads the connection string on each run,
                // so restoring it in finally lets the runner recover.
                AppSettings.Default.ConnectionString = "Host=localhost;Port=1;Username=nobody";
                server.Listen();
                Assert.Equal(HttpStatusCode.InternalServerError, RemoteStart().Status);
                runner.Start();
                // Expects at least two sync errors: one from the remote start and at least one
                // from the runner.
                Assert.True(Eventually(() => LogEntries().Skip(before).Count(entry => entry.StartsWith("2001 Error:")) >= 2));
            }
            finally
            {
                AppSettings.Default.ConnectionString = connectionString;
                server.ShutDown();
            }

            // The runner is still active, so a later tick after the restore brings the row in.
            Assert.True(Arrives(id));
            runner.Stop();
        }

        /// <summary>
        /// Both parameters are always added, with "" and 0 when the SQL ignores them. The result is
        /// the first column of the first row, if there is one.
        /// </summary>
        private static object Execute(string sql, string name = "", int id = 0)
        {
            using var connection = new NpgsqlConnection(AppSettings.Default.ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            command.Parameters.AddWithValue("name", name);
            command.Parameters.AddWithValue("id", id);
            return command.ExecuteScalar();
        }

        private static int Insert(string name) => (int)Execute("INSERT INTO contacts (full_name, email) VALUES (@name, @name || '@example.org') RETURNING id", name);

        /// <summary>
        /// Matches on User1 holding the id as text, the key SyncTask writes.
        /// </summary>
        private static ContactItem[] Contacts(int id) => new Application().GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderContacts).Items
            .OfType<ContactItem>().Where(contact => contact.User1 == id.ToString()).ToArray();

        private static string[] LogEntries()
        {
            using var log = new EventLog("Application");
            // Each entry becomes "id Type: message"; only the service's own source is kept.
            return !EventLog.Exists("Application") ? Array.Empty<string>() : log.Entries.Cast<EventLogEntry>()
                .Where(entry => entry.Source == Constants.ServiceName).Select(entry => $"{entry.InstanceId} {entry.EntryType}: {entry.Message}").ToArray();
        }

        private static (HttpStatusCode Status, string Body) RemoteStart()
        {
            WebResponse response;
            try
            {
                response = WebRequest.Create($"http://localhost:{AppSettings.Default.ServiceSettings.RemoteStartPort}/").GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // Error statuses such as 500 arrive as a WebException that carries a response; it
                // is read like a normal one.
                response = ex.Response;
            }

            using var reader = new StreamReader(response.GetResponseStream());
            return (((HttpWebResponse)response).StatusCode, reader.ReadToEnd());
        }

        private static bool Arrives(int id) => Eventually(() => Contacts(id).Length == 1);

        /// <summary>
        /// Checks up to 50 times, 100 ms apart, then once more. That gives about five seconds
        /// before it returns the last result.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(100);
            }

            return condition();
        }
    }
}
