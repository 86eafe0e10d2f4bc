/*
 * End-to-end tests that drive Form1 through the shared fixture. Each test opens a fresh form with
 * chosen settings, runs timer handlers, background-worker DoWork methods or button clicks directly
 * on the UI thread through OnUi, then checks the log list, the settings, the files beside the
 * program and what the API server received. The UI thread pumps no messages, so nothing runs
 * unless a test calls it, and steps happen exactly in the order written. Tests that stop the API
 * or edit its data restore them in finally blocks, so later tests see the normal server.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using WelraLix.MachineConnect;
using WelraLix.MachineConnect.BUS;
using Xunit;
using Settings = WelraLix.MachineConnect.My.Settings;

namespace WelraLix.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        private readonly ProgramFixture _program;

        public ProgramTests(ProgramFixture program)
        {
            _program = program;
        }

        private string[] Audits() => _program.Files("audits").Select(File.ReadAllText).ToArray();

        /// <summary>
        /// Report files are matched on the workflow name plus an underscore, so "wf1_" matches
        /// "wf1_1.json" but not a "wf10_" file.
        /// </summary>
        private JObject[] Reports(string workflow) => _program.Files("reports").Where(f => Path.GetFileName(f).StartsWith(workflow + "_")).Select(f => JObject.Parse(File.ReadAllText(f))).ToArray();

        private string AddCsv(string content)
        {
            // A GUID in the name keeps each test's CSV file apart from leftovers in csv-in.
            string name = "lube-" + Guid.NewGuid().ToString("N") + ".csv";
            Directory.CreateDirectory(Path.Combine(_program.AppPath, "csv-in"));
            File.WriteAllText(Path.Combine(_program.AppPath, "csv-in", name), content);
            return name;
        }

        [Fact]
        public void LaunchTakesTheCommandLineAndStartsWithIt()
        {
            // The launched program gets its own folder so its settings, audits and workflows do
            // not mix with the in-process tests.
            string dir = Path.Combine(Path.GetTempPath(), "mc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only the program's binaries, config, native libraries and icons are copied.
            foreach (string file in Directory.GetFiles(_program.AppPath).Where(f => new[] { ".dll", ".exe", ".config", ".so", ".ico" }.Contains(Path.GetExtension(f))))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string config = Path.Combine(dir, "WelraLixMachineConnect.exe.config");
            // The copied config is pointed at the fixture's server port.
            File.WriteAllText(config, File.ReadAllText(config).Replace("localhost:5080", "localhost:5081"));

            // Asset id, username and password come only from the command line, and the launch
            // audit is checked for that asset id.
            var start = new ProcessStartInfo("mono", "WelraLixMachineConnect.exe --AssetId=1001 --Username=operator --Password=secret") { WorkingDirectory = dir, UseShellExecute = false };
            using (Process program = Process.Start(start))
            {
                try
                {
                    var waited = Stopwatch.StartNew();
                    // workflows.json appears only after a successful authentication, so polling
                    // for it, for up to 60 seconds, tells whether the start worked.
                    while (!File.Exists(Path.Combine(dir, "workflows.json")) && waited.Elapsed < TimeSpan.FromSeconds(60))
                        System.Threading.Thread.Sleep(200);
                }
                finally
                {
                    // The process is killed in finally so it never outlives the test, even when
                    // waiting fails.
                    program.Kill();
                }
            }

            Assert.True(File.Exists(Path.Combine(dir, "workflows.json")), "the program did not authenticate and save the workflows");
            // Single requires exactly one launch audit entry.
            string launch = Directory.GetFiles(Path.Combine(dir, "audits")).Select(File.ReadAllText).Single(a => a.Contains("application was launched"));
            Assert.Contains("\"AssetID\": 1001", launch);
            Assert.True(File.Exists(Path.Combine(dir, "healthlog.json")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MissingCredentialsOrAssetIdGiveTheirMessages()
        {
            // Empty credentials and an asset id of -1 trigger the validation messages as soon as
            // the form opens.
            Form1 form = _program.Open("", "", -1);
            _program.OnUi(() =>
            {
                Assert.Contains("a valid username and password must be specified", ProgramFixture.Log(form)[0]);
                Assert.Equal(System.Drawing.Color.Red, Color(form, 0));
                // Filling in the credentials, with no click, is expected to replace the newest
                // message with the asset id one, so the form checks its inputs as they change.
                form.txtUsername.Text = "operator";
                form.txtPassword.Text = "secret";
                Assert.Contains("a valid asset id must be specified", ProgramFixture.Log(form)[0]);
                Assert.False(form.btnStart.Enabled);
                form.Dispose();
            });
        }

        /// <summary>
        /// Reads the text colour of one log entry; errors are expected in red.
        /// </summary>
        private static System.Drawing.Color Color(Form1 form, int index) => ((ListView)form.Controls["listView1"]).Items[index].ForeColor;

        [Fact]
        public void StartAuthenticatesSavesTheWorkflowsAndStartsTheTimers()
        {
            Form1 form = _program.Open("", "", -1);
            _program.OnUi(() =>
            {
                form.txtUsername.Text = "operator";
                form.txtPassword.Text = "secret";
                form.txtAssetId.Text = "1001";
                // The click handler is called directly because no message loop would deliver a
                // real click.
                form.btnStart_Click(null, EventArgs.Empty);
                // The saved password must differ from what was typed, because it is stored
                // encrypted.
                Assert.NotEqual("secret", Settings.Default.Password);
                Assert.True(Settings.Default.CredentialsAreAuthenticated);
                Assert.False(form.btnStart.Enabled);
                Assert.True(form.tmrWorkflowCapture.Enabled);
                Assert.True(form.tmrWorkflowReportSubmission.Enabled);
                form.Dispose();
            });
            var saved = JArray.Parse(File.ReadAllText(Path.Combine(_program.AppPath, "workflows.json")));
            // Sorting the saved ids makes the check independent of the order the server sends.
            Assert.Equal(new[] { 1, 2, 3 }, saved.Select(w => (int)w["WorkflowId"]).OrderBy(i => i));
        }

        [Fact]
        public void BadCredentialsAreNotValid()
        {
            // Saved but wrong credentials make the form try to authenticate when it opens, and the
            // attempt fails.
            Form1 form = _program.Open("operator", "wrong", 1001);
            _program.OnUi(() =>
            {
                Assert.Contains(ProgramFixture.Log(form), m => m.Contains("The credentials provided are not valid"));
                Assert.False(Settings.Default.CredentialsAreAuthenticated);
                Assert.True(form.btnStart.Enabled);
                Assert.False(form.tmrWorkflowCapture.Enabled);
                form.Dispose();
            });
            Assert.Contains(Audits(), a => a.Contains("Invalid credentials provided."));
            // No workflows file is written when authentication fails.
            Assert.False(File.Exists(Path.Combine(_program.AppPath, "workflows.json")));
        }

        [Fact]
        public void StopStopsTheTimersAndWorkers()
        {
            // With valid saved credentials the timers are already running once the form is shown.
            Form1 form = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                Assert.True(form.tmrWorkflowCapture.Enabled);
                form.btnStop_Click(null, EventArgs.Empty);
                // Every one of the five timers must be off after stopping.
                Assert.False(form.tmrWorkflowCapture.Enabled || form.tmrWorkflowReportSubmission.Enabled || form.tmrAuditLogSubmission.Enabled
                    || form.tmrResetAndSendHealthLog.Enabled || form.tmrCalculateDiskUsage.Enabled);
                Assert.True(form.btnStart.Enabled);
                Assert.False(form.btnStop.Enabled);
                Assert.Contains("Stopped...", ProgramFixture.Log(form)[0]);
                form.Dispose();
            });
        }

        [Fact]
        public void WithoutTheApiTheProgramCapturesFromTheSavedWorkflows()
        {
            // The first form confirms the API is up before the server is stopped.
            Form1 online = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                Assert.Contains(ProgramFixture.Log(online), m => m.EndsWith("API is accessible"));
                Assert.NotNull(online.NotifyIcon1.Icon);
            });

            // With the server stopped, later calls cannot reach the API; finally starts it again.
            _program.Api.Stop();
            string csv = AddCsv("Timestamp,Temp,Viscosity\n2026-12-02 09:00,40.1,70.2\n");
            try
            {
                // without a ticket a waiting big-data report is kept, and so is a waiting CSV file
                Directory.CreateDirectory(Path.Combine(_program.AppPath, "bigdatareports"));
                File.WriteAllText(Path.Combine(_program.AppPath, "bigdatareports", "wf2_1.json"), "{}");
                _program.OnUi(() =>
                {
                    online.bwWorkflowReportSubmission_DoWork(online.bwWorkflowReportSubmission, new DoWorkEventArgs(null));
                    online.Dispose();
                });
                Assert.Single(_program.Files("bigdatareports"));

                // The second form gets the server's workflow definitions as its saved file, since
                // it cannot fetch them.
                Form1 form = _program.Open("operator", "secret", 1001, File.ReadAllText(Path.Combine(_program.ApiData, "workflows.json")));
                _program.OnUi(() =>
                {
                    Assert.Contains(ProgramFixture.Log(form), m => m.Contains("API is not accessible"));
                    Assert.True(form.tmrWorkflowCapture.Enabled);
                    // Capture from the saved definitions is expected to write one report each for
                    // wf1 and wf3.
                    form.CaptureWorkflow();
                    form.Dispose();
                });
                Assert.Single(Reports("wf1"));
                Assert.Single(Reports("wf3"));
                Assert.True(File.Exists(Path.Combine(_program.AppPath, "csv-in", csv)));
                Assert.Contains(Audits(), a => a.Contains("Unable to reach the WelraLix API servers"));
            }
            finally
            {
                File.Delete(Path.Combine(_program.AppPath, "csv-in", csv));
                // A new server on the same data brings the API back for the tests that follow.
                _program.StartApi();
            }
        }

        [Fact]
        public void CaptureWritesReportsOnScheduleAndWhenForced()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            // The first capture writes reports because the seeded workflows are due.
            _program.OnUi(() => form.CaptureWorkflow());

            JObject uctest = Reports("wf1").Single();
            Assert.Equal(new[] { "TEMP", "PRESSURE" }, uctest["ReportData"].Select(d => (string)d["Key"]));
            // The wf1 values are only checked to fall between 1 and 99, not to match exact values.
            Assert.All(uctest["ReportData"], d => Assert.InRange((int)d["Value"], 1, 99));
            JObject legacy = Reports("wf3").Single();
            // The wf3 values are the device values that Open seeded.
            Assert.Equal(new[] { "17", "3.25" }, legacy["ReportData"].Select(d => (string)d["Value"]));
            var saved = JArray.Parse(File.ReadAllText(Path.Combine(_program.AppPath, "workflows.json")));
            // After capture, every saved due date has moved past now.
            Assert.All(saved, w => Assert.True((DateTime)w["ScheduledDueDateUTC"] > DateTime.UtcNow));

            // A second capture straight away finds nothing due, so wf1 still has one report.
            _program.OnUi(() => form.CaptureWorkflow());
            Assert.Single(Reports("wf1"));

            _program.OnUi(() =>
            {
                ((Button)form.Controls["btnForceCapture"]).PerformClick();
                form.Dispose();
            });
            Assert.Equal(2, Reports("wf1").Length);
            Assert.Equal(2, Reports("wf3").Length);
        }

        [Fact]
        public void WonderwareWorkflowIsCapturedAtTheWorkflowLevel()
        {
            string workflowsFile = Path.Combine(_program.ApiData, "workflows.json");
            string workflows = File.ReadAllText(workflowsFile);
            JArray withWonderware = JArray.Parse(workflows);
            // Adds a workflow for asset 1002 whose four fields cover the INT, FLT, STR_10 and DISC
            // types, with a due date already passed.
            withWonderware.Add(JObject.Parse(@"{ ""InterfaceType"": ""WONDERWARE"", ""AssetId"": 1002, ""WorkflowId"": 4, ""WorkflowTitle"": ""Mixer"", ""InterfaceParameters"": {},
                ""WorkflowFields"": [ { ""ID"": 41, ""Key"": ""Level|INT"" }, { ""ID"": 42, ""Key"": ""Flow|FLT"" }, { ""ID"": 43, ""Key"": ""Name|STR_10"" }, { ""ID"": 44, ""Key"": ""Valve|DISC"" } ],
                ""ScheduledFrequency"": 5, ""ScheduledCalendarUnit"": ""minutes"", ""ScheduledDueDateUTC"": ""2026-01-01T00:00:00Z"" }"));
            File.WriteAllText(workflowsFile, withWonderware.ToString());
            try
            {
                // Opening as asset 1002 leaves only the added workflow, which is why the saved
                // file holds a single entry.
                Form1 form = _program.Open("operator", "secret", 1002);
                // These values are written after Open, which writes device values of its own.
                Devices.Write("intouch", "Level=77", "Flow=12.5", "Name=Mixer-A", "Valve=1");
                _program.OnUi(() =>
                {
                    form.CaptureWorkflow();
                    form.Dispose();
                });

                // The values come back in field order, one per field.
                Assert.Equal(new[] { "77", "12.5", "Mixer-A", "1" }, Reports("wf4").Single()["ReportData"].Select(d => (string)d["Value"]));
                var saved = JArray.Parse(File.ReadAllText(Path.Combine(_program.AppPath, "workflows.json")));
                Assert.True((DateTime)saved.Single()["ScheduledDueDateUTC"] > DateTime.UtcNow);
            }
            finally
            {
                // The server's workflows file is put back so later tests see only the original
                // workflows.
                File.WriteAllText(workflowsFile, workflows);
            }
        }

        [Fact]
        public void DefinitionsAreRefreshedTwoHoursAfterTheLastReport()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                // Counts how many times the refresh message has been logged.
                int Refreshes() => ProgramFixture.Log(form).Count(m => m.Contains("Retrieved workflow definitions from the server."));
                int before = Refreshes();
                // 100 minutes is under two hours, so the refresh count must not change.
                Settings.Default.LastWorkflowReportFiledUTC = DateTime.UtcNow.AddMinutes(-100);
                form.CaptureWorkflow();
                Assert.Equal(before, Refreshes());
                // Three hours is past the limit, so exactly one refresh follows.
                Settings.Default.LastWorkflowReportFiledUTC = DateTime.UtcNow.AddHours(-3);
                form.CaptureWorkflow();
                Assert.Equal(before + 1, Refreshes());
                form.Dispose();
            });
        }

        [Fact]
        public void CsvFilesBecomeBigDataReportsInOneBatch()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            string name = AddCsv(File.ReadAllText(Path.Combine(_program.AppPath, "apidata", "lube.csv")));
            _program.OnUi(() =>
            {
                form.CaptureWorkflow();
                form.Dispose();
            });

            // Each big-data file holds its row as a JSON string in "Data", so it is parsed twice.
            var rows = _program.Files("bigdatareports").Select(f => JObject.Parse((string)JObject.Parse(File.ReadAllText(f))["Data"])).ToList();
            Assert.Equal(4, rows.Count);
            // All four rows share one batch id.
            Assert.Single(rows.Select(r => (string)r["BatchId"]).Distinct());
            JObject last = rows.OrderBy(r => (DateTime)r["CollectionDateTime"]).Last();
            Assert.True((bool)last["BatchLastEntry"]);
            // Only the row with the latest collection time carries BatchLastEntry.
            Assert.Single(rows, r => (bool)r["BatchLastEntry"]);
            // Field 23 in that last row holds 67.5.
            Assert.Equal(67.5, (double)last["ReportData"].Single(d => (int)d["WorkflowFieldId"] == 23)["Value"]);
            Assert.Equal("6b1d2f6e-7c43-4e8a-9a51-0f4c2d8e9b17", (string)last["UserId"]);

            Assert.False(File.Exists(Path.Combine(_program.AppPath, "csv-in", name)));
            // The handled CSV moves out of csv-in into csv-processed, under the program folder.
            Assert.True(File.Exists(Path.Combine(_program.AppPath, "C:", "temp", "csv-processed", name)));
            Assert.NotEmpty(_program.Files("outbox"));
        }

        [Fact]
        public void CsvFileMissingAFieldIsMovedToCsvError()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            // The header lacks the Viscosity column, so this file cannot be turned into reports.
            string name = AddCsv("Timestamp,Temp\n2026-12-01 08:00,41.5\n");
            _program.OnUi(() =>
            {
                form.CaptureWorkflow();
                form.Dispose();
            });

            Assert.True(File.Exists(Path.Combine(_program.AppPath, "C:", "temp", "csv-error", name)));
            Assert.False(File.Exists(Path.Combine(_program.AppPath, "csv-in", name)));
            // Quotes are escaped inside the audit JSON, so the text searched for includes the
            // backslashes.
            Assert.Contains(Audits(), a => a.Contains("does not contain data for the \\\"Viscosity\\\" field"));
            Assert.Empty(_program.Files("bigdatareports"));
        }

        [Fact]
        public void ReportsAreSubmittedAndDeleted()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            AddCsv("Timestamp,Temp,Viscosity\n2026-12-02 09:00,40.1,70.2\n");
            // The received folder keeps earlier tests' submissions, so the counts are taken first
            // and compared as differences.
            int reportsBefore = _program.Received("workflowreport").Length;
            int sensorBefore = _program.Received("sensor").Length;
            _program.OnUi(() =>
            {
                form.CaptureWorkflow();
                // DoWork is called directly on the UI thread, so submission finishes before the
                // assertions run.
                form.bwWorkflowReportSubmission_DoWork(form.bwWorkflowReportSubmission, new DoWorkEventArgs(null));
                form.Dispose();
            });

            Assert.Empty(_program.Files("reports"));
            Assert.Empty(_program.Files("bigdatareports"));
            // Exactly two more workflow reports arrive, one of them for workflow 3.
            Assert.Equal(reportsBefore + 2, _program.Received("workflowreport").Length);
            Assert.Contains(_program.Received("workflowreport"), r => (int)JObject.Parse(r)["WorkflowId"] == 3);
            // Only sensor submissions beyond the earlier count are searched for the CSV's
            // viscosity value.
            Assert.Contains(_program.Received("sensor").Skip(sensorBefore), r => r.Contains("70.2"));
        }

        [Fact]
        public void ReportTheServerCannotReadIsDroppedWithItsError()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            Directory.CreateDirectory(Path.Combine(_program.AppPath, "reports"));
            // Content the server cannot parse makes it return an error for this report.
            File.WriteAllText(Path.Combine(_program.AppPath, "reports", "wf9_1.json"), "not a report");
            _program.OnUi(() =>
            {
                form.bwWorkflowReportSubmission_DoWork(form.bwWorkflowReportSubmission, new DoWorkEventArgs(null));
                form.Dispose();
            });

            Assert.Empty(_program.Files("reports"));
            // The bad report is deleted anyway, and the server's error is written to the audit.
            Assert.Contains(Audits(), a => a.Contains("API returned the following error submitting workflow report (Unreadable workflow report"));
        }

        [Fact]
        public void AuditEntriesAreSubmitted()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            string marker = "audit " + Guid.NewGuid();
            // Written with the allowed flag, so an audit file exists for the worker to send.
            Audit.WriteAuditEntry(marker, 1001, true);
            _program.OnUi(() =>
            {
                form.bwAuditLogSubmission_DoWork(form.bwAuditLogSubmission, new DoWorkEventArgs(null));
                form.Dispose();
            });

            // After submission the entry is gone locally and present on the server.
            Assert.DoesNotContain(Audits(), a => a.Contains(marker));
            Assert.Contains(_program.Received("audittrail"), a => a.Contains(marker));
        }

        [Fact]
        public void DailyHealthLogIsAuditedAndReset()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                form.bwResetAndSendHealthLog_DoWork(form.bwResetAndSendHealthLog, new DoWorkEventArgs(null));
                form.Dispose();
            });

            // Open deleted the health log, so this form's own start is the only one counted.
            Assert.Contains(Audits(), a => a.Contains("Machine Connect statistics for asset id 1001") && a.Contains("Application Startup Count = 1"));
            var healthLog = JObject.Parse(File.ReadAllText(Path.Combine(_program.AppPath, "healthlog.json")));
            // After the audit, the startup count is reset to 0.
            Assert.Equal(0, (int)healthLog["StartupCount"]);
        }

        [Fact]
        public void DiskUsageIsShownAndCaptureStopsAt500MB()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            string big = Path.Combine(_program.AppPath, "big.bin");
            try
            {
                _program.OnUi(() =>
                {
                    form.tmrCalculateDiskUsage_Tick(null, EventArgs.Empty);
                    Assert.Matches(@"^Disk Usage: \d+(\.\d+)? MB$", form.lblDiskUsage.Text);
                    Assert.True(form.tmrWorkflowCapture.Enabled);

                    using (var file = File.Create(big))
                        file.SetLength(501000000);
                    form.tmrCalculateDiskUsage_Tick(null, EventArgs.Empty);
                    // Once usage passes the limit, the capture timer is switched off.
                    Assert.False(form.tmrWorkflowCapture.Enabled);
                    // Even a direct call writes no reports while usage is over the limit.
                    form.CaptureWorkflow();
                    Assert.Empty(_program.Files("reports"));
                });
            }
            finally
            {
                File.Delete(big);
                // The form is disposed in finally, after the big file is removed, so a failed
                // assertion does not leave it open.
                _program.OnUi(() => form.Dispose());
            }
        }

        [Fact]
        public void TestIFixButtonShowsTheReadError()
        {
            Form1 form = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                // A key with two dot-separated parts is rejected, since three are required.
                form.Controls["txtKey"].Text = "SCADA1.WELL1_FLOW";
                ((Button)form.Controls["button1"]).PerformClick();
                Assert.Contains("The key must be specified as {node}.{tagName}.{field}.", ProgramFixture.Log(form)[0]);
                // Three parts pass the format check, so the read itself is attempted, and its
                // failure is logged in red.
                form.Controls["txtKey"].Text = "SCADA1.WELL1_FLOW.F_CV";
                ((Button)form.Controls["button1"]).PerformClick();
                Assert.Contains("Exception", ProgramFixture.Log(form)[0]);
                Assert.Equal(System.Drawing.Color.Red, Color(form, 0));
                form.Dispose();
            });
        }

        [Fact]
        public void MinimisingHidesToTheTrayAndDoubleClickRestores()
        {
            Form1 opened = _program.Open("operator", "secret", 1001);
            _program.OnUi(() =>
            {
                // The opened form is disposed because this test builds its own.
                opened.Dispose();
                // Xvfb has no window manager to minimise a shown window, so this one is minimised before it is shown;
                // silent mode, as Mono's balloon tip outlives a message loop that never runs here.
                var form = new Form1 { WindowState = FormWindowState.Minimized };
                // Starting with the tray icon hidden lets the next check show that Resize made it
                // visible.
                form.NotifyIcon1.Visible = false;
                Settings.Default.SilentModeFlag = true;
                form.Form1_Resize(form, EventArgs.Empty);
                Assert.False(form.Visible);
                Assert.True(form.NotifyIcon1.Visible);
                // A left-button double click on the tray icon is expected to show the form and
                // restore its normal size.
                form.NotifyIcon1_MouseDoubleClick(form.NotifyIcon1, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                Assert.True(form.Visible);
                Assert.Equal(FormWindowState.Normal, form.WindowState);
                form.Dispose();
            });
        }

        [Fact]
        public void MessageBoxTagSetsTextTitleAndButtons()
        {
            _program.OnUi(() =>
            {
                // The Tag holds message, title and buttons separated by pipes; the CRLF splits the
                // message into two lines.
                var box = new Message_Box { Tag = "Line one\r\nLine two|Please confirm|yes,no" };
                box.Show();
                Assert.Equal("Please confirm", box.Text);
                Assert.Equal(new[] { "Line one", "Line two" }, ((TextBox)box.Controls["txtMessage"]).Lines);
                Assert.True(box.Controls["btnOK"].Visible && box.Controls["btnCancel"].Visible);
                // The "yes,no" part relabels the buttons, so some control reads "Yes".
                Assert.Contains(box.Controls.Cast<Control>(), c => c.Text == "Yes");
                box.Dispose();

                // A Tag with only a message shows the OK button alone.
                var plain = new Message_Box { Tag = "Saved" };
                plain.Show();
                Assert.True(plain.Controls["btnOK"].Visible);
                Assert.False(plain.Controls["btnCancel"].Visible);
                plain.Dispose();
            });
        }
    }
}
