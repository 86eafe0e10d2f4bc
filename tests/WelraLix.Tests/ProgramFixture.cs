/*
 * Shared fixture for the "Program" test collection. It copies the API data into a temp folder,
 * starts the API server on that copy, creates the CSV folders and runs one STA thread that
 * executes queued actions one at a time. Tests call Open to reset files and settings and show a
 * new Form1. They then use OnUi to run form code on that thread, which blocks until the code
 * finishes, and read the results through Log, Files and Received. Dispose stops the server, ends
 * the queue so the thread's loop exits, and deletes the data copy.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WelraLix.MachineConnect;
using Xunit;
using Settings = WelraLix.MachineConnect.My.Settings;

namespace WelraLix.Tests
{
    /// <summary>
    /// Test classes marked [Collection("Program")] share one fixture instance, and xUnit runs them
    /// one after another, so they never touch Form1, the settings or the files at the same time.
    /// </summary>
    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }

    /// <summary>
    /// The API stand-in on a loopback port (App.config points the program at it) and one UI thread on
    /// which the tests drive Form1. The thread pumps no messages, so timers never tick by themselves.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        public const string Host = "http://localhost:5081/";
        public readonly string AppPath = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A unique folder per run lets the server and the tests change their data freely while the
        /// seed folder beside the program stays unchanged.
        /// </summary>
        public readonly string ApiData = Path.Combine(Path.GetTempPath(), "apidata-" + Guid.NewGuid().ToString("N"));
        public ApiServer.Server Api;
        /// <summary>
        /// The UI thread consumes this queue: GetConsumingEnumerable waits while it is empty and
        /// ends once CompleteAdding is called.
        /// </summary>
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        public ProgramFixture()
        {
            Directory.CreateDirectory(ApiData);
            foreach (string file in Directory.GetFiles(Path.Combine(AppPath, "apidata")))
                File.Copy(file, Path.Combine(ApiData, Path.GetFileName(file)));
            StartApi();

            // Mono maps the code's C:\temp\... paths to these folders below the current folder, here the program's.
            Environment.CurrentDirectory = AppPath;
            // These relative paths are created under the program folder, which is why the CSV
            // tests look for moved files under AppPath/C:/temp.
            foreach (string dir in new[] { "C:/temp/csv-processed", "C:/temp/csv-un-processed", "C:/temp/csv-error" })
                Directory.CreateDirectory(dir);
            // A lowercase "c:" link to "C:" lets paths written in either case reach the same
            // folders. The link is only made when it is missing.
            if (!Directory.Exists("c:"))
                System.Diagnostics.Process.Start("ln", "-s C: c:").WaitForExit();

            // Actions run strictly in queue order on this one thread. IsBackground stops the
            // thread from keeping the test process alive.
            var ui = new Thread(() => { foreach (Action action in _work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            // Windows Forms controls need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        public void StartApi()
        {
            // A new server is built each time, so a test that stopped the API can start it again
            // on the same data and host.
            Api = new ApiServer.Server(ApiData, Host);
            Api.Start();
        }

        public T OnUi<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    // The exception is caught on the UI thread so the consuming loop survives and
                    // the next queued action still runs.
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                // The caller blocks until the action has run, which makes every OnUi call
                // synchronous from the test's point of view.
                done.Wait();
            }

            if (error != null)
                throw new AggregateException(error);
            return result;
        }

        /// <summary>
        /// The action is adapted to the Func overload with a throwaway result of true.
        /// </summary>
        public void OnUi(Action action) => OnUi(() => { action(); return true; });

        /// <summary>Clears what earlier tests left beside the program, saves the settings and shows a new Form1.</summary>
        public Form1 Open(string username, string password, int assetId, string savedWorkflows = null)
        {
            // Output from earlier tests is deleted so that file counts and Single checks start
            // from nothing.
            foreach (string dir in new[] { "reports", "bigdatareports", "audits", "outbox" })
                if (Directory.Exists(Path.Combine(AppPath, dir)))
                    Directory.Delete(Path.Combine(AppPath, dir), true);
            File.Delete(Path.Combine(AppPath, "workflows.json"));
            if (savedWorkflows != null)
                File.WriteAllText(Path.Combine(AppPath, "workflows.json"), savedWorkflows);
            // Deleting the health log makes the new form's startup count start over; the daily
            // health-log test relies on this.
            File.Delete(Path.Combine(AppPath, "healthlog.json"));
            // Seeds the device values that the capture test expects to find in the wf3 report, 17
            // and 3.25.
            Devices.Write("10-0-0-5", "N7:0=17", "F8:1=3.25");

            return OnUi(() =>
            {
                Settings.Default.Username = username;
                // The password is stored encrypted, in the same form the start test checks for
                // after a real start.
                Settings.Default.Password = new Simple3Des("CRYPTO_KEY_PLACEHOLDER").EncryptData(password);
                Settings.Default.AssetId = assetId;
                // Clearing the flag makes each new form authenticate again rather than trust an
                // earlier test.
                Settings.Default.CredentialsAreAuthenticated = false;
                Settings.Default.SilentModeFlag = false;
                Settings.Default.WorkflowScheduledFromMS = true;
                // A filing time of now keeps the two-hour definition refresh from firing unless a
                // test moves it back.
                Settings.Default.LastWorkflowReportFiledUTC = DateTime.UtcNow;
                Settings.Default.Save();
                // The form is built and shown on the UI thread, because controls belong to the
                // thread that creates them.
                var form = new Form1();
                form.Show();
                return form;
            });
        }

        public static string[] Log(Form1 form)
        {
            // The tests read index 0 as the most recent log message.
            return ((ListView)form.Controls["listView1"]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        public string[] Files(string dir)
        {
            string path = Path.Combine(AppPath, dir);
            // File names are sorted for a stable order, and a missing folder gives an empty array
            // instead of an exception.
            return Directory.Exists(path) ? Directory.GetFiles(path).OrderBy(f => f).ToArray() : new string[0];
        }

        public string[] Received(string kind)
        {
            string path = Path.Combine(ApiData, "received");
            // The server keeps each submission it receives as a file named after its kind followed
            // by an underscore.
            return Directory.Exists(path) ? Directory.GetFiles(path, kind + "_*").Select(File.ReadAllText).ToArray() : new string[0];
        }

        public void Dispose()
        {
            Api.Stop();
            // Ending the queue lets the UI thread's foreach finish.
            _work.CompleteAdding();
            Directory.Delete(ApiData, true);
        }
    }
}
