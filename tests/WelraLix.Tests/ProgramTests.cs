using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WelraLix.MachineConnect;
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

        [Fact]
        public void StartAuthenticatesSavesTheWorkflowsAndStartsTheTimers()
        {
            Form1 form = _program.Open("", "", -1);
            _program.OnUi(() =>
            {
                form.txtUsername.Text = "operator";
                form.txtPassword.Text = "secret";
                form.txtAssetId.Text = "1001";
                form.btnStart_Click(null, EventArgs.Empty);
                Assert.NotEqual("secret", Settings.Default.Password);
                Assert.True(Settings.Default.CredentialsAreAuthenticated);
                Assert.False(form.btnStart.Enabled);
                Assert.True(form.tmrWorkflowCapture.Enabled);
                Assert.True(form.tmrWorkflowReportSubmission.Enabled);
                form.Dispose();
            });
            var saved = JArray.Parse(File.ReadAllText(Path.Combine(_program.AppPath, "workflows.json")));
            Assert.Equal(new[] { 1, 2, 3 }, saved.Select(w => (int)w["WorkflowId"]).OrderBy(i => i));
        }
    }
}
