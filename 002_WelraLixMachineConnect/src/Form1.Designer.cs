namespace WelraLix.MachineConnect
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Form1 : System.Windows.Forms.Form
    {

        // Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.NotifyIcon NotifyIcon1;
        internal System.Windows.Forms.TextBox txtAssetId;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.TextBox txtUsername;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.TextBox txtPassword;
        internal System.Windows.Forms.GroupBox GroupBox1;
        internal System.Windows.Forms.Button btnStart;
        internal System.ComponentModel.BackgroundWorker bwWorkflowReportSubmission;
        internal System.Windows.Forms.Timer tmrWorkflowReportSubmission;
        internal System.ComponentModel.BackgroundWorker bwWorkflowCapture;
        internal System.Windows.Forms.Timer tmrWorkflowCapture;
        internal System.ComponentModel.BackgroundWorker bwAuditLogSubmission;
        internal System.Windows.Forms.Timer tmrAuditLogSubmission;
        internal System.ComponentModel.BackgroundWorker bwResetAndSendHealthLog;
        internal System.Windows.Forms.Timer tmrResetAndSendHealthLog;
        internal System.Windows.Forms.Button btnStop;
        internal System.Windows.Forms.Timer tmrCalculateDiskUsage;
        internal System.Windows.Forms.Label lblDiskUsage;
        internal System.Windows.Forms.Timer tmrCheckApiAccess;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox txtKey;

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.NotifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.NotifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.NotifyIcon1_MouseDoubleClick);
            this.txtAssetId = new System.Windows.Forms.TextBox();
            this.txtAssetId.TextChanged += new System.EventHandler(this.txtAssetId_TextChanged);
            this.Label1 = new System.Windows.Forms.Label();
            this.Label2 = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.txtUsername.TextChanged += new System.EventHandler(this.txtUsername_TextChanged);
            this.Label3 = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtPassword.TextChanged += new System.EventHandler(this.txtPassword_TextChanged);
            this.GroupBox1 = new System.Windows.Forms.GroupBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.bwWorkflowReportSubmission = new System.ComponentModel.BackgroundWorker();
            this.bwWorkflowReportSubmission.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwWorkflowReportSubmission_DoWork);
            this.bwWorkflowReportSubmission.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwWorkflowReportSubmission_ProgressChanged);
            this.bwWorkflowReportSubmission.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwWorkflowReportSubmission_RunWorkerCompleted);
            this.tmrWorkflowReportSubmission = new System.Windows.Forms.Timer(this.components);
            this.tmrWorkflowReportSubmission.Tick += new System.EventHandler(this.tmrWorkflowReportSubmission_Tick);
            this.bwWorkflowCapture = new System.ComponentModel.BackgroundWorker();
            this.bwWorkflowCapture.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwWorkflowCapture_DoWork);
            this.bwWorkflowCapture.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwWorkflowCapture_RunWorkerCompleted);
            this.tmrWorkflowCapture = new System.Windows.Forms.Timer(this.components);
            this.tmrWorkflowCapture.Tick += new System.EventHandler(this.tmrWorkflowCapture_Tick);
            this.bwAuditLogSubmission = new System.ComponentModel.BackgroundWorker();
            this.bwAuditLogSubmission.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwAuditLogSubmission_DoWork);
            this.bwAuditLogSubmission.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bwAuditLogSubmission_ProgressChanged);
            this.bwAuditLogSubmission.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwAuditLogSubmission_RunWorkerCompleted);
            this.tmrAuditLogSubmission = new System.Windows.Forms.Timer(this.components);
            this.tmrAuditLogSubmission.Tick += new System.EventHandler(this.tmrAuditLogSubmission_Tick);
            this.bwResetAndSendHealthLog = new System.ComponentModel.BackgroundWorker();
            this.bwResetAndSendHealthLog.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwResetAndSendHealthLog_DoWork);
            this.bwResetAndSendHealthLog.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwResetAndSendHealthLog_RunWorkerCompleted);
            this.tmrResetAndSendHealthLog = new System.Windows.Forms.Timer(this.components);
            this.tmrResetAndSendHealthLog.Tick += new System.EventHandler(this.tmrResetAndSendHealthLog_Tick);
            this.tmrCalculateDiskUsage = new System.Windows.Forms.Timer(this.components);
            this.tmrCalculateDiskUsage.Tick += new System.EventHandler(this.tmrCalculateDiskUsage_Tick);
            this.lblDiskUsage = new System.Windows.Forms.Label();
            this.tmrCheckApiAccess = new System.Windows.Forms.Timer(this.components);
            this.tmrCheckApiAccess.Tick += new System.EventHandler(this.tmrCheckApiAccess_Tick);
            this.button1 = new System.Windows.Forms.Button();
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.txtKey = new System.Windows.Forms.TextBox();
            this.btnForceCapture = new System.Windows.Forms.Button();
            this.btnForceCapture.Click += new System.EventHandler(this.btnForceCapture_Click);
            this.listView1 = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.GroupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            //NotifyIcon1
            //
            this.NotifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("NotifyIcon1.Icon")));
            this.NotifyIcon1.Text = "WelraLix Machine Connect";
            this.NotifyIcon1.Visible = true;
            //
            //txtAssetId
            //
            this.txtAssetId.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtAssetId.Location = new System.Drawing.Point(95, 77);
            this.txtAssetId.Name = "txtAssetId";
            this.txtAssetId.Size = new System.Drawing.Size(244, 22);
            this.txtAssetId.TabIndex = 0;
            //
            //Label1
            //
            this.Label1.AutoSize = true;
            this.Label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Label1.Location = new System.Drawing.Point(9, 80);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(56, 16);
            this.Label1.TabIndex = 1;
            this.Label1.Text = "Asset Id";
            //
            //Label2
            //
            this.Label2.AutoSize = true;
            this.Label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Label2.Location = new System.Drawing.Point(6, 27);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(71, 16);
            this.Label2.TabIndex = 3;
            this.Label2.Text = "Username";
            //
            //txtUsername
            //
            this.txtUsername.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtUsername.Location = new System.Drawing.Point(95, 21);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(244, 22);
            this.txtUsername.TabIndex = 2;
            //
            //Label3
            //
            this.Label3.AutoSize = true;
            this.Label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Label3.Location = new System.Drawing.Point(9, 52);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(68, 16);
            this.Label3.TabIndex = 5;
            this.Label3.Text = "Password";
            //
            //txtPassword
            //
            this.txtPassword.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.txtPassword.Location = new System.Drawing.Point(95, 49);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(244, 22);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.UseSystemPasswordChar = true;
            //
            //GroupBox1
            //
            this.GroupBox1.Controls.Add(this.btnStop);
            this.GroupBox1.Controls.Add(this.btnStart);
            this.GroupBox1.Controls.Add(this.Label1);
            this.GroupBox1.Controls.Add(this.Label3);
            this.GroupBox1.Controls.Add(this.txtAssetId);
            this.GroupBox1.Controls.Add(this.txtPassword);
            this.GroupBox1.Controls.Add(this.txtUsername);
            this.GroupBox1.Controls.Add(this.Label2);
            this.GroupBox1.Location = new System.Drawing.Point(12, 12);
            this.GroupBox1.Name = "GroupBox1";
            this.GroupBox1.Size = new System.Drawing.Size(485, 115);
            this.GroupBox1.TabIndex = 6;
            this.GroupBox1.TabStop = false;
            this.GroupBox1.Text = "Configuration";
            //
            //btnStop
            //
            this.btnStop.Location = new System.Drawing.Point(369, 63);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(91, 36);
            this.btnStop.TabIndex = 9;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            //
            //btnStart
            //
            this.btnStart.Location = new System.Drawing.Point(369, 21);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(91, 36);
            this.btnStart.TabIndex = 7;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            //
            //bwWorkflowReportSubmission
            //
            this.bwWorkflowReportSubmission.WorkerReportsProgress = true;
            this.bwWorkflowReportSubmission.WorkerSupportsCancellation = true;
            //
            //tmrWorkflowReportSubmission
            //
            this.tmrWorkflowReportSubmission.Interval = 120000;
            //
            //bwWorkflowCapture
            //
            this.bwWorkflowCapture.WorkerSupportsCancellation = true;
            //
            //tmrWorkflowCapture
            //
            this.tmrWorkflowCapture.Interval = 15000;
            //
            //bwAuditLogSubmission
            //
            this.bwAuditLogSubmission.WorkerReportsProgress = true;
            this.bwAuditLogSubmission.WorkerSupportsCancellation = true;
            //
            //tmrAuditLogSubmission
            //
            this.tmrAuditLogSubmission.Interval = 120000;
            //
            //bwResetAndSendHealthLog
            //
            this.bwResetAndSendHealthLog.WorkerReportsProgress = true;
            this.bwResetAndSendHealthLog.WorkerSupportsCancellation = true;
            //
            //lblDiskUsage
            //
            this.lblDiskUsage.AutoSize = true;
            this.lblDiskUsage.Location = new System.Drawing.Point(12, 448);
            this.lblDiskUsage.Name = "lblDiskUsage";
            this.lblDiskUsage.Size = new System.Drawing.Size(82, 16);
            this.lblDiskUsage.TabIndex = 8;
            this.lblDiskUsage.Text = "Disk Usage:";
            //
            //tmrCheckApiAccess
            //
            this.tmrCheckApiAccess.Interval = 1;
            //
            //button1
            //
            this.button1.Location = new System.Drawing.Point(419, 452);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 26);
            this.button1.TabIndex = 11;
            this.button1.Text = "test iFix";
            this.button1.UseVisualStyleBackColor = true;
            //
            //txtKey
            //
            this.txtKey.Location = new System.Drawing.Point(280, 452);
            this.txtKey.Name = "txtKey";
            this.txtKey.Size = new System.Drawing.Size(133, 22);
            this.txtKey.TabIndex = 12;
            this.txtKey.Text = "SCADA1.WELL1_FLOW.F_CV";
            //
            //btnForceCapture
            //
            this.btnForceCapture.Location = new System.Drawing.Point(280, 484);
            this.btnForceCapture.Name = "btnForceCapture";
            this.btnForceCapture.Size = new System.Drawing.Size(214, 33);
            this.btnForceCapture.TabIndex = 13;
            this.btnForceCapture.Text = "Force Workflow Capture";
            this.btnForceCapture.UseVisualStyleBackColor = true;
            //
            //listView1
            //
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.columnHeader1 });
            this.listView1.FullRowSelect = true;
            this.listView1.Location = new System.Drawing.Point(12, 143);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(482, 286);
            this.listView1.TabIndex = 14;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            //
            //columnHeader1
            //
            this.columnHeader1.Text = "Status Log";
            this.columnHeader1.Width = 600;
            //
            //Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8.0f, 16.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(509, 529);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.btnForceCapture);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.lblDiskUsage);
            this.Controls.Add(this.GroupBox1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WelraLix Machine Connect";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.GroupBox1.ResumeLayout(false);
            this.GroupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public class SubmissionProgressArgs
        {

            private string m_SubmissionOutcome;

            public string SubmissionOutcome
            {
                get
                {
                    return m_SubmissionOutcome;
                }
                set
                {
                    m_SubmissionOutcome = value;
                }
            }
        }
        private ApplicationHealthLog _healthLog = new ApplicationHealthLog();
        private bool _writeToDisk = true;
        private bool _apiIsAccessible = true;
        private bool _isInitialLoad = true;
        private string _appPath = System.AppDomain.CurrentDomain.BaseDirectory;
        private System.Collections.Generic.List<MachineConnectedWorkflow> _workflowList;
        private WelraLix.MachineConnect.BUS.IDownstreamSystem _downstreamSystem;
        private Simple3Des _crypto = new Simple3Des(CryptoKey);
        private string _serviceHost;
        private bool _isApplicationRestarting;
        private bool _overrideCaptureRules;
        private const string CryptoKey = "CRYPTO_KEY_PLACEHOLDER";
        private System.Windows.Forms.Button btnForceCapture;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
    }

}
