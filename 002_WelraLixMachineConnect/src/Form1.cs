/*
 * Runs a tray-resident form that signs in to a REST service, pulls workflow definitions for one
 * asset, reads field values from the configured data source on a schedule and queues each result
 * as a JSON file under the application folder. Timers on the UI thread start background workers
 * that capture data, then upload queued reports and audit entries and delete each file once the
 * server answers. Fields such as _apiIsAccessible, _writeToDisk, _workflowList and _healthLog are
 * read and written by both the UI thread and the workers. Start-up must reload settings and the
 * health log before validation, and only then does KickstartApplication start the timers.
 */
#pragma warning disable 473, 108, 162, 414, 618

namespace WelraLix.MachineConnect
{

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Mail;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.VisualBasic;
    using Microsoft.CSharp.RuntimeBinder;
    using WelraLix.Core;

    using Newtonsoft.Json;



    public partial class Form1 : Form
    {
        /// <summary>
        /// Holds the instance that Default hands out. The first form constructed claims it, and the
        /// FormClosed hook added by Default clears it again.
        /// </summary>
        private static Form1 defaultInstance;

        /// <summary>
        /// Builds the controls first, then registers this form as the default instance only when
        /// none exists yet, so a second new Form1 does not replace the one Default returns.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            if (defaultInstance == null)
                defaultInstance = this;
        }

        /// <summary>
        /// Creates a form on first read and hooks its FormClosed event, so the next read after a
        /// close builds a fresh one. The setter swaps the instance without adding that hook.
        /// </summary>
        public static Form1 Default
        {
            get
            {
                if (defaultInstance == null)
                {
                    defaultInstance = new Form1();
                    defaultInstance.FormClosed += defaultInstance_FormClosed;
                }

                return defaultInstance;
            }
            set
            {
                defaultInstance = value;
            }
        }

        /// <summary>
        /// Clears the shared instance so Default does not go on returning a closed, disposed form.
        /// </summary>
        static void defaultInstance_FormClosed(object sender, FormClosedEventArgs e)
        {
            defaultInstance = null;
        }
        /// <summary>
        /// Skipped while a restart caused by a corrupt settings file is under way. On a normal exit
        /// it saves settings, writes the health counters to disk and queues an exit entry in the
        /// audit folder.
        /// </summary>
        public void Form1_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (!_isApplicationRestarting)
            {
                // The tray icon stays visible after close only when silent mode is off.
                NotifyIcon1.Visible = !My.Settings.Default.SilentModeFlag;
                My.Settings.Default.Save();
                PersistHealthLog();
                WriteAuditEntry("Machine Connect application was exited at " + System.DateTime.UtcNow + "  UTC.");
            }
        }

        /// <summary>
        /// The order matters here. Settings must load before the health log, the stored credentials
        /// and validation run, and the timers only start once validation passes.
        /// </summary>
        public void Form1_Load(object sender, System.EventArgs e)
        {
            // When loading fails with a ConfigurationException whose inner exception is also a
            // ConfigurationException, the file that inner exception names is deleted and the
            // application restarts, so the next launch begins without that file.
            try
            {
                My.Settings.Default.Reload();
                _serviceHost = System.Convert.ToString(My.Settings.Default.ServiceHost);
            }
            catch (System.Configuration.ConfigurationException ex)
            {
                if (ex != null && ex.InnerException != null)
                {
                    System.IO.File.Delete(System.Convert.ToString(((System.Configuration.ConfigurationException)ex.InnerException).Filename));
                    // Set before Restart so that Form1_FormClosed, which runs as this instance
                    // shuts down, skips saving settings and writing audit and health data.
                    _isApplicationRestarting = true;
                    System.Windows.Forms.Application.Restart();
                    // Returning here keeps the rest of Load from running against settings that
                    // failed to load.
                    return;
                }
            }

            // The health log is loaded from disk first, so the startup increment lands on the
            // persisted counters rather than on the zeroed object the field starts with.
            InitializeHealthLog();
            _healthLog.StartupCount += 1;
            // Filling the text boxes fires their TextChanged handlers, which copy the values back
            // into settings. _isInitialLoad keeps those handlers from stopping processing during
            // the fill.
            LoadPersistedConfigurationData();
            WriteAuditEntry("Machine Connect application was launched at " + System.DateTime.UtcNow + "  UTC.");

            // If username, password or asset id is missing, the method logs why and stops here.
            // Neither the disk-usage timer nor KickstartApplication starts until Start is clicked
            // with a valid configuration.
            if (!ValidateConfigurationState())
            {
                return;
            }

            tmrCalculateDiskUsage.Start();
            KickstartApplication();
        }

        /// <summary>
        /// Maps an interface type name, compared upper-cased, to a data-source object built from
        /// the parameter dictionary. A name that matches no case and does not begin with CSV yields
        /// null. Branches that need parameters throw ArgumentException when those parameters are
        /// absent, and the capture methods that call this audit the exception and skip the
        /// workflow.
        /// </summary>
        private WelraLix.MachineConnect.BUS.IDownstreamSystem InitializeDownstreamSystem(string interfaceType, Dictionary<string, string> interfaceParameters, long assetID)
        {
            WelraLix.MachineConnect.BUS.IDownstreamSystem tmpDownstreamSystem = null;

            // use case-insensitive value to handle possible irregular strings
            if (string.IsNullOrWhiteSpace(interfaceType))
            {
                // A blank type cannot be matched, so the method throws here, before ToUpper could
                // fail on a null.
                throw new ArgumentNullException("interfaceType", "Unable to determine the asset's interface type.");
            }

            // Upper-casing makes the match case-insensitive, so any casing of a type name from the
            // server selects the same branch.
            string upperInterface = interfaceType.ToUpper();

            switch (upperInterface)
            {
                // This branch needs the MC_OLEDB entry. A dictionary that holds only other keys
                // still passes the count check, and the constructor then receives an empty string.
                case "GE PROFICY HISTORIAN":

                    // set the OLE DB connection string
                    if (interfaceParameters == null || interfaceParameters.Count == 0)
                    {
                        throw new ArgumentException("GE Proficy Historian interface requires an OLE DB connection string!");
                    }

                    string hisOleDbString = string.Empty;
                    if (interfaceParameters.ContainsKey("MC_OLEDB"))
                    {
                        hisOleDbString = interfaceParameters["MC_OLEDB"];
                    }

                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.GEProficyHistorianSystem(hisOleDbString);
                    break;

                // Both MC_APP and MC_TOPIC must be present and non-empty. The count check alone
                // would let a dictionary without them through, so a second check after the lookups
                // throws the same message.
                case "RSVIEW32":

                    if (interfaceParameters == null || interfaceParameters.Count == 0)
                    {
                        throw new ArgumentException("RSView32 interface requires an app and topic!");
                    }

                    string rsViewApp = string.Empty;
                    string rsViewTopic = string.Empty;
                    if (interfaceParameters.ContainsKey("MC_APP"))
                    {
                        rsViewApp = interfaceParameters["MC_APP"];
                    }

                    if (interfaceParameters.ContainsKey("MC_TOPIC"))
                    {
                        rsViewTopic = interfaceParameters["MC_TOPIC"];
                    }

                    if (rsViewApp == string.Empty || rsViewTopic == string.Empty)
                    {
                        throw new ArgumentException("RSView32 interface requires an app and topic!");
                    }

                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.RSViewSystem(rsViewApp, rsViewTopic);
                    break;

                // Only a null dictionary is rejected; an empty one is allowed. Every entry is
                // copied into an object-valued dictionary, and the asset id is then added under
                // AssetID.
                case "SCRAPEDOWN":

                    if (interfaceParameters == null)
                    {
                        throw new ArgumentException("SCRAPEDOWN instrument requires configuration parameters");
                    }

                    Dictionary<string, object> successOriginParams = new Dictionary<string, object>();
                    foreach (var kvp in interfaceParameters)
                    {
                        successOriginParams.Add(kvp.Key, kvp.Value);
                    }

                    // If the incoming parameters already hold an AssetID key, Add throws
                    // ArgumentException for the duplicate key.
                    successOriginParams.Add("AssetID", assetID);

                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.ScrapedownInstrument(successOriginParams);
                    break;
                // These three types take no parameters, so the dictionary is ignored for them.
                case "UCTEST":
                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.WelraLixTestSystem();
                    break;
                case "WONDERWARE":
                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.WonderwareSystem();
                    break;
                case "GE PROFICY IFIX":
                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.GEProficyiFIXSystem();
                    break;
                // Two spellings select this branch. The address comes from IP_ADDRESS and is then
                // overridden by param1 when that key is present; the port comes from PORT,
                // overridden by param2. param1 and param2 are the names that field-level capture
                // builds from a pipe-split key, so either naming reaches this constructor.
                case "ALLEN BRADLEY CONTROL LOGIX":
                case "AB CONTROL LOGIX":

                    if (interfaceParameters == null || interfaceParameters.Count == 0)
                    {
                        throw new ArgumentException("Allen Bradley Control Logix interface requires an IP address and port!");
                    }

                    string abControlLogixIPAddress = string.Empty;
                    string abControlLogixPort = string.Empty;
                    if (interfaceParameters.ContainsKey("IP_ADDRESS"))
                    {
                        abControlLogixIPAddress = interfaceParameters["IP_ADDRESS"];
                    }

                    if (interfaceParameters.ContainsKey("param1"))
                    {
                        abControlLogixIPAddress = interfaceParameters["param1"];
                    }

                    if (interfaceParameters.ContainsKey("PORT"))
                    {
                        abControlLogixPort = interfaceParameters["PORT"];
                    }

                    if (interfaceParameters.ContainsKey("param2"))
                    {
                        abControlLogixPort = interfaceParameters["param2"];
                    }

                    if (abControlLogixIPAddress == string.Empty || abControlLogixPort == string.Empty)
                    {
                        throw new ArgumentException("Allen Bradley Control Logix interface requires an IP address and port!");
                    }

                    // Convert.ToInt32 throws FormatException for a non-numeric port, and that
                    // exception reaches the caller just as the ArgumentExceptions above do.
                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.AllenBradleyControlLogix_MicroLogixEthernet(abControlLogixIPAddress, System.Convert.ToInt32(abControlLogixPort));
                    break;

                // Route path and family type are read only from param1 and param2. For example,
                // the field-level key AB LEGACY|path|5|tag yields route path "path" and family
                // type 5.
                case "AB LEGACY":

                    if (interfaceParameters == null || interfaceParameters.Count == 0)
                    {
                        throw new ArgumentException("Allen Bradley Legacy interface requires route path and family type!");
                    }

                    string abRoutePath = string.Empty;
                    string abFamilyType = string.Empty;
                    if (interfaceParameters.ContainsKey("param1"))
                    {
                        abRoutePath = interfaceParameters["param1"];
                    }

                    if (interfaceParameters.ContainsKey("param2"))
                    {
                        abFamilyType = interfaceParameters["param2"];
                    }

                    if (abRoutePath == string.Empty || abFamilyType == string.Empty)
                    {
                        throw new ArgumentException("Allen Bradley Legacy interface requires route path and family type!");
                    }

                    // The asset id here comes from txtAssetId, not from the assetID argument, and
                    // long.Parse throws FormatException when the box does not hold a number.
                    tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.AllenBradleyLegacy(abRoutePath,
                        System.Convert.ToInt32(abFamilyType),
                        long.Parse(txtAssetId.Text),
                        false);
                    break;
            }

            // This check runs after the switch, so any type that begins with CSV, including one
            // that also contains CHEM, builds a CSVSystem even though no case label matched it.
            if (interfaceType.ToUpper().StartsWith("CSV"))
            {
                if (interfaceParameters == null || interfaceParameters.Count == 0)
                {
                    throw new ArgumentException("Comma Separated Values interface requires interface parameters!");
                }

                tmpDownstreamSystem = new WelraLix.MachineConnect.BUS.CSVSystem(interfaceParameters);
                WriteAuditEntry("Comma Separated Values interface initialized at " + System.DateTime.UtcNow + "  UTC.");
            }

            // Callers receive null when no branch and no CSV prefix matched.
            return tmpDownstreamSystem;
        }

        /// <summary>
        /// Chooses between online and offline running. Online, a new ticket must succeed before
        /// definitions are pulled and every timer starts; a failed ticket stops the timers and
        /// re-enables Start. Offline, only the cached workflows.json is loaded and only the capture
        /// and disk-usage timers run, so reports pile up on disk until CheckApiAccess sees the API
        /// again and restarts the upload timers.
        /// </summary>
        private void KickstartApplication()
        {
            // CheckApiAccess also starts tmrCheckApiAccess, so reachability keeps being polled
            // whichever branch runs below.
            CheckApiAccess();

            if (_apiIsAccessible)
            {
                string authzTicket = string.Empty;
                if (GetAuthenticationTicket(ref authzTicket, true).ToUpper() == "SUCCESS")
                {
                    My.Settings.Default.CredentialsAreAuthenticated = true;
                    btnStart.Enabled = false;
                    btnStop.Enabled = true;
                    // fromUIThread is true because this runs from Load or the Start button, both
                    // on the UI thread.
                    GetWorkflowReportDefinitions(true);
                    StartTimers();
                    string path = _appPath;
                    LogStatusMessage("Running from path: " + path, Color.Olive);
                }
                else
                {
                    My.Settings.Default.CredentialsAreAuthenticated = false;
                    btnStart.Enabled = true;
                    btnStop.Enabled = false;
                    StopTimers();
                }
            }
            else
            {
                // Start stays disabled because processing continues offline. Stop is the way to
                // halt it.
                btnStart.Enabled = false;
                btnStop.Enabled = true;
                InitializeWorkflowListFromDisk();

                // With no cached file, _workflowList stays null and neither timer starts, which
                // leaves only the API poll running.
                if (_workflowList != null)
                {
                    tmrWorkflowCapture.Start();
                    tmrCalculateDiskUsage.Start();
                }
            }
        }

        /// <summary>
        /// Stops every periodic timer except tmrCheckApiAccess, so reachability polling continues
        /// after a stop.
        /// </summary>
        private void StopTimers()
        {
            tmrWorkflowReportSubmission.Stop();
            tmrWorkflowCapture.Stop();
            tmrAuditLogSubmission.Stop();
            tmrResetAndSendHealthLog.Stop();
            tmrCalculateDiskUsage.Stop();
        }

        /// <summary>
        /// Stopping first resets each countdown, so after a restart every timer waits a full
        /// interval instead of resuming a partial one.
        /// </summary>
        private void StartTimers()
        {
            StopTimers();

            tmrWorkflowReportSubmission.Start();
            tmrWorkflowCapture.Start();
            tmrAuditLogSubmission.Start();
            // Aims the health-log timer at the next local midnight. For example, at 22:30 the
            // interval is 5,400,000 ms, which is 90 minutes.
            tmrResetAndSendHealthLog.Interval = LegacyTypeConverter.ToInt32((System.DateTime.Today.AddDays(1) - System.DateTime.Now).TotalMilliseconds);
            tmrResetAndSendHealthLog.Start();
            tmrCalculateDiskUsage.Start();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. None of the DoWork handlers in this form read
        /// that flag, so a pass that is already running completes its work.
        /// </summary>
        private void StopAllProcessing()
        {
            StopTimers();
            bwWorkflowCapture.CancelAsync();
            bwAuditLogSubmission.CancelAsync();
            bwResetAndSendHealthLog.CancelAsync();
            bwWorkflowReportSubmission.CancelAsync();
            // The Stop button calls this method too, so this message also appears just before
            // "Stopped...".
            LogStatusMessage("Configuration data changed.  Please restart processing by clicking \"Start\" when ready.", Color.Red);
        }

        /// <summary>
        /// Restores the counters from healthlog.json, so they keep accumulating across restarts
        /// until the daily reset. On a first run it creates a zeroed log whose count window starts
        /// now and writes it to disk straight away.
        /// </summary>
        private void InitializeHealthLog()
        {
            string path = _appPath + "healthlog.json";

            if (System.IO.File.Exists(path))
            {
                using (System.IO.StreamReader fileReader = System.IO.File.OpenText(_appPath + "healthlog.json"))
                {
                    _healthLog = JsonConvert.DeserializeObject<ApplicationHealthLog>(fileReader.ReadToEnd());
                }
            }
            else
            {
                _healthLog = new ApplicationHealthLog() { ApiAccessFailureCount = 0, StartupCount = 0, ErrorCount = 0, CountStartUTC = System.DateTime.UtcNow };
                PersistHealthLog();
            }
        }

        /// <summary>
        /// A null log is replaced with a zeroed one before writing, so the file always holds an
        /// object. Each call rewrites the whole file as indented JSON.
        /// </summary>
        private void PersistHealthLog()
        {
            if (_healthLog == null)
            {
                _healthLog = new ApplicationHealthLog() { ApiAccessFailureCount = 0, StartupCount = 0, ErrorCount = 0, CountStartUTC = System.DateTime.UtcNow };
            }

            System.IO.File.WriteAllText(_appPath + "healthlog.json", JsonConvert.SerializeObject(_healthLog, global::Newtonsoft.Json.Formatting.Indented));
        }

        /// <summary>
        /// Does nothing while _writeToDisk is false, which the disk-usage tick sets once the
        /// application folder reaches 500 MB. A null list is written as an empty array, and every
        /// workflow title is logged first.
        /// </summary>
        private void PersistWorkflowList()
        {
            if (_writeToDisk)
            {
                if (_workflowList == null)
                {
                    _workflowList = new List<MachineConnectedWorkflow>();
                }

                foreach (var workflow in _workflowList)
                {
                    LogStatusMessage("workflow found: " + workflow.WorkflowTitle, Color.Green);
                }

                System.IO.File.WriteAllText(_appPath + "workflows.json", JsonConvert.SerializeObject(_workflowList, global::Newtonsoft.Json.Formatting.Indented));
            }
        }

        /// <summary>
        /// A missing file leaves _workflowList untouched; KickstartApplication treats a null list
        /// as nothing to capture.
        /// </summary>
        private void InitializeWorkflowListFromDisk()
        {
            string path = _appPath + "workflows.json";
            if (System.IO.File.Exists(path))
            {
                _workflowList = JsonConvert.DeserializeObject<List<MachineConnectedWorkflow>>(System.IO.File.ReadAllText(path));
            }
        }

        /// <summary>
        /// Each call first requests a new ticket, then GETs the connected workflows for the saved
        /// asset id and replaces _workflowList wholesale. Local changes such as advanced due dates
        /// are replaced by whatever the server returns. Any exception is audited and leaves the
        /// previous list in place.
        /// </summary>
        private void GetWorkflowReportDefinitions(bool fromUIThread)
        {
            try
            {
                string authzTicket = string.Empty;
                if (GetAuthenticationTicket(ref authzTicket, fromUIThread).ToUpper() == "SUCCESS")
                {
                    // _serviceHost is joined directly to "api/", so the setting must end with a
                    // slash. The same rule holds for every URL built in this form.
                    HttpWebRequest authzRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}api/workflow/connected?assetid={1}", _serviceHost, My.Settings.Default.AssetId.ToString()));
                    authzRequest.Method = "GET";
                    // A null Proxy sends the request directly, without any system proxy.
                    authzRequest.Proxy = null;
                    authzRequest.Headers.Add("authorization", authzTicket);
                    authzRequest.Accept = "application/json";
                    HttpWebResponse response = (HttpWebResponse)authzRequest.GetResponse();

                    if (response != null)
                    {
                        System.IO.Stream responseStream = response.GetResponseStream();
                        Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                        string responseContent = "";
                        using (StreamReader sr = new StreamReader(responseStream, responseEncoding))
                        {
                            responseContent = sr.ReadToEnd();
                        }

                        response.Close();
                        // A response body of JSON null sets _workflowList to null.
                        // PersistWorkflowList then replaces it with an empty list and writes an
                        // empty array.
                        _workflowList = JsonConvert.DeserializeObject<List<MachineConnectedWorkflow>>(responseContent);
                        PersistWorkflowList();
                    }
                    LogStatusMessage("Retrieved workflow definitions from the server.", Color.Black);
                }
            }
            catch (Exception exc)
            {
                WriteAuditEntry("An exception occurred attempting to get the workflow definitions from the API service: " + exc.ToString());
            }
        }

        /// <summary>
        /// Returns a status word instead of throwing: SUCCESS, CONNECT FAILURE, NAME RESOLUTION
        /// FAILURE, PROTOCOL ERROR, INVALID CREDENTIALS, WEB EXCEPTION or GENERAL ERROR. Callers
        /// compare it upper-cased. authTicket is filled only when a response arrives. fromUIThread
        /// controls only the extra explanatory status lines; audit entries and counter increments
        /// happen either way.
        /// </summary>
        private string GetAuthenticationTicket(ref string authTicket, bool fromUIThread)
        {
            // The result starts as SUCCESS, so a response obtained without an exception counts as
            // success even when its body is empty.
            string result = "SUCCESS";

            try
            {
                HttpWebRequest authzRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}api/authentication/", _serviceHost));
                authzRequest.Method = "POST";
                authzRequest.Proxy = null;

                byte[] requestBytes = null;
                // The password is kept encrypted in settings and decrypted only to build this
                // request body, which carries UserName and Password as JSON.
                string requestJson = JsonConvert.SerializeObject(new { UserName = My.Settings.Default.Username, Password = this._crypto.DecryptData(Convert.ToString(My.Settings.Default.Password)) });
                requestBytes = Encoding.UTF8.GetBytes(requestJson);

                authzRequest.ContentType = "application/json";
                authzRequest.ContentLength = requestBytes.Length;
                authzRequest.Accept = "text/plain";
                HttpWebResponse response = null;

                try
                {
                    System.IO.Stream requestStream = authzRequest.GetRequestStream();
                    requestStream.Write(requestBytes, 0, requestBytes.Length);
                    requestStream.Close();
                    // GetResponse throws WebException with status ProtocolError for error HTTP
                    // codes, which is how a 403 reaches the Forbidden branch below.
                    response = (HttpWebResponse)authzRequest.GetResponse();
                }
                catch (WebException webex)
                {
                    switch (webex.Status)
                    {
                        // Connection and name-resolution failures count as access failures and
                        // mark the API unreachable. The unreachable audit entry is written only on
                        // the first failure after a reachable state, so repeated polls do not keep
                        // adding the same entry to the audit queue.
                        case WebExceptionStatus.ConnectFailure:
                            {
                                _healthLog.ApiAccessFailureCount += 1;
                                result = "CONNECT FAILURE";

                                if (fromUIThread)
                                {
                                    LogStatusMessage("Cannot reach the WelraLix servers. Please be sure this machine has network access to " + _serviceHost, Color.Red);
                                }

                                if (_apiIsAccessible)
                                {
                                    WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                                }

                                _apiIsAccessible = false;
                                break;
                            }
                        // Any HTTP error counts toward ErrorCount. Only 403 is turned into INVALID
                        // CREDENTIALS; every other code stays PROTOCOL ERROR.
                        case WebExceptionStatus.ProtocolError:
                            {
                                _healthLog.ErrorCount += 1;
                                result = "PROTOCOL ERROR";

                                if (fromUIThread)
                                {
                                    LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API.  The following WebException was raised: " + webex.Message, Color.Red);
                                }

                                if (webex.Response != null)
                                {
                                    HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;
                                    // The error response is closed once its status code has been
                                    // read, which releases its connection.
                                    webex.Response.Close();
                                    switch (statusCode)
                                    {
                                        case HttpStatusCode.Forbidden:
                                            {
                                                result = "INVALID CREDENTIALS";
                                                if (fromUIThread)
                                                {
                                                    LogStatusMessage("The credentials provided are not valid.  Unable to connect the Machine Connect application to the WelraLix API.", Color.Red);
                                                }

                                                WriteAuditEntry("Invalid credentials provided.");
                                                break;
                                            }
                                    }
                                }

                                break;
                            }
                        case WebExceptionStatus.NameResolutionFailure:
                            {
                                _healthLog.ApiAccessFailureCount += 1;
                                result = "NAME RESOLUTION FAILURE";
                                if (fromUIThread)
                                {
                                    LogStatusMessage("Cannot reach the WelraLix servers. Please be sure this machine has network access to " + _serviceHost, Color.Red);
                                }

                                if (_apiIsAccessible)
                                {
                                    WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                                }

                                _apiIsAccessible = false;
                                break;
                            }

                        // Other web failures, such as timeouts, are counted as errors and audited
                        // in full, but they do not change _apiIsAccessible.
                        default:
                            {
                                _healthLog.ErrorCount += 1;
                                result = "WEB EXCEPTION";
                                if (fromUIThread)
                                {
                                    LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API.  The following WebException was raised: " + webex.Message, Color.Red);
                                }
                                WriteAuditEntry("WebException raised: " + webex.ToString());
                                break;
                            }
                    } // status is...
                }
                catch (Exception ex)
                {
                    // Failures while sending that are not web errors also count as errors, and
                    // they leave _apiIsAccessible as it was.
                    result = "GENERAL ERROR";
                    if (fromUIThread)
                    {
                        LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API. The following Exception was raised: " + ex.Message, Color.Red);
                    }
                    WriteAuditEntry("Error requesting authentication ticket: " + ex.ToString());
                    _healthLog.ErrorCount += 1;
                }

                // response is non-null only when the inner try succeeded, so on every failure
                // authTicket keeps the value the caller passed in.
                if (response != null)
                {
                    System.IO.Stream responseStream = response.GetResponseStream();
                    Encoding responseEncoding = Encoding.GetEncoding("utf-8");

                    using (StreamReader sr = new StreamReader(responseStream, responseEncoding))
                    {
                        authTicket = sr.ReadToEnd();
                    }

                    response.Close();
                }
            }
            catch (Exception ex1)
            {
                // The outer catch covers failures before anything is sent, such as building the
                // request or decrypting the stored password.
                result = "GENERAL ERROR";
                _healthLog.ErrorCount += 1;
                if (fromUIThread)
                {
                    LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API. The following Exception was raised: " + ex1.Message, Color.Red);
                }

                WriteAuditEntry("Exception raised: " + ex1.ToString());
            }

            return result;
        }

        /// <summary>
        /// Decides reachability for CheckApiAccess in two steps. First comes a ticket attempt,
        /// where a 403 still shows that the server answered. Then comes a GET on api/status.
        /// Connection, name-resolution and other failures return false. A protocol error on the
        /// status call breaks out of the switch and reaches the final return true, so a server that
        /// answers with an error code still counts as reachable.
        /// </summary>
        private bool CheckServiceStatus()
        {
            try
            {
                string apiToken = string.Empty;
                string authenticationTicketResult = GetAuthenticationTicket(ref apiToken, true).ToUpper();

                // Any other ticket result, including network failures, ends the check as
                // unreachable without calling the status endpoint.
                if (authenticationTicketResult == "SUCCESS" || authenticationTicketResult == "INVALID CREDENTIALS")
                {
                    // a woefully incomplete list of success codes
                    HttpWebRequest authzRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}api/status", _serviceHost));
                    authzRequest.Method = "GET";
                    authzRequest.Proxy = null;
                    // After INVALID CREDENTIALS no response was read, so apiToken is still empty
                    // and the status request carries an empty authorization value.
                    authzRequest.Headers.Add("authorization", apiToken);
                    authzRequest.Accept = "application/json";
                    HttpWebResponse response = null;

                    try
                    {
                        response = (HttpWebResponse)authzRequest.GetResponse();
                        // Only the status code matters here, so the body is never read.
                        response.Close();
                    }
                    catch (WebException webex)
                    {
                        switch (webex.Status)
                        {
                            // Unlike GetAuthenticationTicket, these branches do not set
                            // _apiIsAccessible; CheckApiAccess assigns the returned value instead.
                            case WebExceptionStatus.ConnectFailure:
                                {
                                    _healthLog.ApiAccessFailureCount += 1;
                                    LogStatusMessage("Cannot reach the WelraLix servers. Please be sure this machine has network access to " + _serviceHost, Color.Red);
                                    if (_apiIsAccessible)
                                    {
                                        WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                                    }

                                    return false;
                                }

                            case WebExceptionStatus.ProtocolError:
                                {
                                    _healthLog.ErrorCount += 1;
                                    if (webex.Response != null)
                                    {
                                        HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;
                                        webex.Response.Close();
                                        switch (statusCode)
                                        {
                                            case HttpStatusCode.Forbidden:
                                                {
                                                    LogStatusMessage("The credentials provided are not valid.  Unable to connect the Machine Connect application to the WelraLix API.", Color.Red);
                                                    WriteAuditEntry("Invalid credentials provided.");
                                                    break;
                                                }
                                        }
                                    }

                                    break;
                                }

                            case WebExceptionStatus.NameResolutionFailure:
                                {
                                    _healthLog.ApiAccessFailureCount += 1;
                                    LogStatusMessage("Cannot reach the WelraLix servers. Please be sure this machine has network access to " + _serviceHost, Color.Red);
                                    if (_apiIsAccessible)
                                    {
                                        WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                                    }

                                    return false;
                                }

                            default:
                                {
                                    _healthLog.ErrorCount += 1;
                                    LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API.  The following WebException was raised:  " + webex.ToString(), Color.Red);
                                    WriteAuditEntry("WebException raised: " + webex.ToString());
                                    return false;
                                }
                        }
                    }
                    catch (Exception ex)
                    {
                        _healthLog.ErrorCount += 1;
                        LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API.  The following Exception was raised:  " + ex.ToString(), Color.Red);
                        WriteAuditEntry("Exception raised: " + ex.ToString());
                        return false;
                    }
                }
                else
                {
                    // The ticket call has already logged and audited its own failure. This adds
                    // only the steady-state message and reports the API as unreachable.
                    LogStatusMessage("Running... API is not available but the application will continue to attempt to connect.", Color.Black);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _healthLog.ErrorCount += 1;
                LogStatusMessage("Unable to connect the Machine Connect application to the WelraLix API.  The following Exception was raised:  " + ex.ToString(), Color.Red);
                WriteAuditEntry("A general exception was raised attempting to check the service status: " + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Can be called from any thread. The item is built on the caller's thread and inserted
        /// through Invoke, which runs on the list's UI thread and blocks the caller until the
        /// insert is done. The newest entries go on top.
        /// </summary>
        private void LogStatusMessage(string message, System.Drawing.Color messageColor)
        {
            ListViewItem li = new ListViewItem
            {
                Text = System.DateTime.Now.ToShortTimeString() + ": " + message,
                ForeColor = messageColor
            };

            listView1.Invoke((MethodInvoker)(() =>
            {
                listView1.Items.Insert(0, li);
                // Once the list passes 1000 items it is cleared entirely rather than trimmed, so
                // the view drops back to empty.
                if (listView1.Items.Count > 1000)
                    listView1.Items.Clear();
            }));
        }

        /// <summary>
        /// Minimizing hides the form and shows the tray icon; a balloon tip appears only outside
        /// silent mode. Double-clicking the tray icon reverses this.
        /// </summary>
        public void Form1_Resize(object sender, System.EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                NotifyIcon1.Visible = true;
                this.Hide();
                if (!My.Settings.Default.SilentModeFlag)
                {
                    NotifyIcon1.BalloonTipText = "WelraLix Machine Connect will continue to run in the background.";
                    NotifyIcon1.ShowBalloonTip(500);
                }
            }
        }

        public void NotifyIcon1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// After the initial load, every edit stops all processing and clears the authenticated
        /// flag before the id is stored. Blank text, non-numeric text and values outside the int
        /// range all store -1, the value validation rejects. For example, "12a" stores -1 and "123"
        /// stores 123.
        /// </summary>
        public void txtAssetId_TextChanged(object sender, System.EventArgs e)
        {
            if (!_isInitialLoad)
            {
                InvalidateCredentials();
            }

            int assetId = -1;
            if (!(string.IsNullOrWhiteSpace(txtAssetId.Text)))
            {
                if (!int.TryParse(txtAssetId.Text, out assetId))
                {
                    assetId = -1;
                }
            }

            My.Settings.Default.AssetId = assetId;
            ValidateConfigurationState();
        }

        /// <summary>
        /// After the initial load, any edit stops processing and clears the authenticated flag. The
        /// text is saved as typed, without trimming.
        /// </summary>
        public void txtUsername_TextChanged(object sender, System.EventArgs e)
        {
            if (!_isInitialLoad)
            {
                InvalidateCredentials();
            }

            My.Settings.Default.Username = txtUsername.Text;
            ValidateConfigurationState();
        }

        /// <summary>
        /// Only the encrypted form goes into settings. Each keystroke re-encrypts the whole box,
        /// and after the initial load it also stops processing.
        /// </summary>
        public void txtPassword_TextChanged(object sender, System.EventArgs e)
        {
            if (!_isInitialLoad)
            {
                InvalidateCredentials();
            }

            My.Settings.Default.Password = this._crypto.EncryptData(txtPassword.Text);
            ValidateConfigurationState();
        }

        /// <summary>
        /// Forces a new Start: timers and workers are stopped, the authenticated flag is cleared
        /// and only Start is enabled. The ValidateConfigurationState call that follows in each
        /// TextChanged handler disables Start again while the configuration is incomplete.
        /// </summary>
        private void InvalidateCredentials()
        {
            this.StopAllProcessing();
            My.Settings.Default.CredentialsAreAuthenticated = false;
            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }

        /// <summary>
        /// Fills the text boxes while _isInitialLoad is set, so their TextChanged handlers save the
        /// values without stopping processing. Command-line values are applied after the flag is
        /// cleared, so a --AssetId, --Username or --Password argument stops processing and clears
        /// the authenticated flag just as typing would.
        /// </summary>
        private void LoadPersistedConfigurationData()
        {
            _isInitialLoad = true;
            // -1 stands for no asset id, so the box is left empty instead of showing -1.
            if (My.Settings.Default.AssetId != -1)
            {
                txtAssetId.Text = System.Convert.ToString(My.Settings.Default.AssetId.ToString());
            }

            txtUsername.Text = System.Convert.ToString(My.Settings.Default.Username);

            if (!string.IsNullOrWhiteSpace(System.Convert.ToString(My.Settings.Default.Password)))
            {
                // Setting the box fires txtPassword_TextChanged, which encrypts the decrypted text
                // again and stores it back into settings.
                txtPassword.Text = this._crypto.DecryptData(System.Convert.ToString(My.Settings.Default.Password));
            }

            _isInitialLoad = false;

            // A VB application object is created only to read CommandLineArgs, which does not
            // include the executable path.
            Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase myApplication = new Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase();

            System.Collections.ObjectModel.ReadOnlyCollection<string> cmdLine = myApplication.CommandLineArgs;

            foreach (var item in cmdLine)
            {
                // Splitting on '=' keeps only the first two parts, so a value that itself contains
                // '=' is cut short: --Password=a=b yields "a". An argument without '=' gets an
                // empty value, and an unknown name is only logged.
                string[] cmdRay = item.Split('=');
                string paramName = cmdRay[0];
                string paramValue = cmdRay.Length > 1 ? cmdRay[1] : string.Empty;

                if (paramName == "--AssetId")
                    txtAssetId.Text = paramValue;

                else if (paramName == "--Username")
                    txtUsername.Text = paramValue;

                else if (paramName == "--Password")
                    txtPassword.Text = paramValue;
                else
                {
                    LogStatusMessage("Incorrect format of Command Line Parameter recevied, ignoring", Color.Black);
                }
            }

            // Button state is taken from the persisted authenticated flag.
            // ValidateConfigurationState and KickstartApplication in Load set the buttons again
            // afterwards.
            btnStart.Enabled = (My.Settings.Default.CredentialsAreAuthenticated == false ? true : false);
            btnStop.Enabled = (My.Settings.Default.CredentialsAreAuthenticated == false ? false : true);

            // Silent mode starts the form minimized and out of the taskbar; otherwise it opens
            // normally and shows in the taskbar.
            if (My.Settings.Default.SilentModeFlag == true)
            {

                this.WindowState = FormWindowState.Minimized;
                this.ShowInTaskbar = false;
            }
            else
            {


                this.WindowState = FormWindowState.Normal;
                this.ShowInTaskbar = true;


            }
        }

        /// <summary>
        /// Returns true only when username and stored password are non-blank and the asset id is
        /// not -1. Credentials are checked first, so only one message is logged per call. Start is
        /// disabled at the top and re-enabled only on success, so a keystroke that leaves a field
        /// blank disables Start at once and logs the message again.
        /// </summary>
        private bool ValidateConfigurationState()
        {
            btnStart.Enabled = false;
            if (string.IsNullOrWhiteSpace(System.Convert.ToString(My.Settings.Default.Username)) || string.IsNullOrWhiteSpace(System.Convert.ToString(My.Settings.Default.Password)))
            {
                LogStatusMessage("In order to connect the Machine Connect application to the WelraLix API a valid username and password must be specified.  Please enter your credential data above and click authenticate.", Color.Red);
                return false;
            }

            if (My.Settings.Default.AssetId == -1)
            {
                LogStatusMessage("In order to connect the Machine Connect application to the WelraLix API a valid asset id must be specified.  Please review the asset id data in the section above and confirm it is correct.", Color.Red);
                return false;
            }

            btnStart.Enabled = true;
            return true;
        }

        /// <summary>
        /// Settings are saved before the kickstart, so the typed credentials persist even if
        /// authentication then fails.
        /// </summary>
        public void btnStart_Click(object sender, System.EventArgs e)
        {
            if (!ValidateConfigurationState())
            {
                return;
            }

            My.Settings.Default.Save();
            KickstartApplication();
        }

        /// <summary>
        /// Stops the timers and signals the workers. tmrCheckApiAccess keeps polling, so the tray
        /// icon still tracks reachability.
        /// </summary>
        public void btnStop_Click(object sender, System.EventArgs e)
        {
            this.StopAllProcessing();
            btnStart.Enabled = true;
            btnStop.Enabled = false;
            LogStatusMessage("Stopped...", Color.Black);
        }

        /// <summary>
        /// POSTs one report's JSON with the ticket and maps the outcome to a status word. SERVER
        /// SIDE ERROR means the server answered with a JSON body whose Success is false. The caller
        /// deletes the file in that case, just as on SUCCESS, so only transport, HTTP and
        /// credential failures keep a report queued. An empty body counts as SUCCESS.
        /// </summary>
        private string SubmitWorkflowReport(string workflowReportJSON, string authTicket)
        {
            // deal with server-side errors differently than errors submitting to the API
            string submissionResult = "SUCCESS";

            try
            {
                HttpWebRequest reportRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}api/workflowreport/", _serviceHost));
                reportRequest.Method = "POST";
                reportRequest.Proxy = null;
                byte[] requestBytes = Encoding.UTF8.GetBytes(workflowReportJSON);

                reportRequest.Headers.Add("authorization", authTicket);
                reportRequest.Accept = "application/json";
                reportRequest.ContentType = "application/json";
                reportRequest.ContentLength = requestBytes.Length;
                System.IO.Stream requestStream = reportRequest.GetRequestStream();
                requestStream.Write(requestBytes, 0, requestBytes.Length);
                requestStream.Close();
                HttpWebResponse response = (HttpWebResponse)reportRequest.GetResponse();
                System.IO.Stream responseStream = response.GetResponseStream();
                Encoding responseEncoding = Encoding.GetEncoding("utf-8");
                string responseContent = string.Empty;

                using (StreamReader sr = new StreamReader(responseStream, responseEncoding))
                {
                    responseContent = sr.ReadToEnd();
                }

                // Only a non-blank body is parsed, and only its Success flag and ErrorMessage are
                // used.
                if (!string.IsNullOrWhiteSpace(responseContent))
                {
                    WorkflowReportServiceResponse servResponse = JsonConvert.DeserializeObject<WorkflowReportServiceResponse>(responseContent);
                    if (!servResponse.Success)
                    {
                        submissionResult = "SERVER SIDE ERROR";
                        WriteAuditEntry("API returned the following error submitting workflow report (" + servResponse.ErrorMessage + ")");
                    }
                }

                response.Close();
            }
            catch (WebException webex)
            {
                // There is no name-resolution case here, so that failure falls into the default
                // branch as WEB EXCEPTION.
                switch (webex.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                        {
                            _healthLog.ApiAccessFailureCount += 1;
                            submissionResult = "CONNECT FAILURE";

                            // The unreachable entry is audited only while the API still counts as
                            // reachable. This method does not itself clear _apiIsAccessible;
                            // CheckApiAccess does that after the worker reports the failure.
                            if (_apiIsAccessible)
                            {
                                WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                            }

                            break;
                        }

                    case WebExceptionStatus.ProtocolError:
                        {
                            _healthLog.ErrorCount += 1;
                            submissionResult = "PROTOCOL ERROR";
                            if (webex.Response != null)
                            {
                                HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;
                                webex.Response.Close();
                                switch (statusCode)
                                {
                                    case HttpStatusCode.Forbidden:
                                        {
                                            submissionResult = "INVALID CREDENTIALS";
                                            WriteAuditEntry("Invalid credentials provided.");
                                            break;
                                        }
                                }
                            }

                            break;
                        }

                    default:
                        {
                            _healthLog.ErrorCount += 1;
                            submissionResult = "WEB EXCEPTION";
                            WriteAuditEntry("WebException raised: " + webex.ToString());
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                submissionResult = "GENERAL ERROR";
                // Only the exception message, without the stack trace, goes into the audit entry
                // here.
                WriteAuditEntry("Error submitting workflow report: " + ex.Message);
                _healthLog.ErrorCount += 1;
            }

            return submissionResult;
        }

        /// <summary>
        /// Runs on a worker thread. Queued files in reports and then in bigdatareports are uploaded
        /// one at a time, each folder with a new ticket and a one-second pause between files. The
        /// first failure stops that folder's loop and leaves the remaining files for the next tick.
        /// The outcome goes to ProgressChanged on the UI thread. Nothing is read while the API is
        /// marked unreachable.
        /// </summary>
        public void bwWorkflowReportSubmission_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            SubmissionProgressArgs progressArgs = new SubmissionProgressArgs() { SubmissionOutcome = "SUCCESS" };

            if (_apiIsAccessible)
            {
                // A missing folder means no capture has written a report yet.
                if (System.IO.Directory.Exists(_appPath + "reports"))
                {
                    // Directory.GetFiles does not guarantee any order, so reports are not
                    // necessarily sent oldest first.
                    string[] reportFiles = System.IO.Directory.GetFiles(_appPath + "reports");

                    if (!(reportFiles.Length == 0))
                    {
                        string authenticationTicket = string.Empty;
                        string authenticationResult = GetAuthenticationTicket(ref authenticationTicket, false).ToUpper();

                        if (authenticationResult == "SUCCESS")
                        {
                            bool allSubmitted = true;
                            foreach (string reportFile in reportFiles)
                            {
                                string reportContent = string.Empty;
                                // Empty files are skipped but not deleted, so they stay in the
                                // folder and are read again on every pass.
                                using (StreamReader fileReader = System.IO.File.OpenText(Convert.ToString(reportFile)))
                                {
                                    reportContent = fileReader.ReadToEnd();
                                }

                                if (!string.IsNullOrEmpty(reportContent))
                                {
                                    string submissionOutcome = SubmitWorkflowReport(reportContent, authenticationTicket);
                                    switch (submissionOutcome.ToUpper())
                                    {
                                        case "SUCCESS":
                                        case "SERVER SIDE ERROR":
                                            {
                                                // Records when a report was last accepted.
                                                // CaptureWorkflow refreshes definitions only once
                                                // this time is 120 minutes or more in the past.
                                                My.Settings.Default.LastWorkflowReportFiledUTC = System.DateTime.UtcNow;
                                                System.IO.File.Delete(Convert.ToString(reportFile));
                                                // The null-conditional skips the notice when no data
                                                // source has been built yet. Otherwise the most
                                                // recently assigned source receives it, whichever
                                                // workflow that source belongs to.
                                                _downstreamSystem?.SuccessfulUpload();

                                                break;
                                            }

                                        case "CONNECT FAILURE":
                                        case "PROTOCOL ERROR":
                                        case "WEB EXCEPTION":
                                        case "INVALID CREDENTIALS":
                                        case "GENERAL ERROR":
                                            {
                                                progressArgs.SubmissionOutcome = submissionOutcome.ToUpper();
                                                allSubmitted = false;
                                                break;
                                            }
                                    }

                                    // Breaking on the first failure keeps the later files queued,
                                    // and the one-second pause is skipped for the file that
                                    // failed.
                                    if (!allSubmitted)
                                    {
                                        break;
                                    }
                                }

                                System.Threading.Thread.Sleep(1000);
                            }

                            LogStatusMessage("Submitted all workflow reports created.", Color.Black);
                            if (allSubmitted)
                            {
                                // Definitions are refreshed only when every file in the folder was
                                // either accepted or rejected by the server.
                                GetWorkflowReportDefinitions(false);
                            }
                        }
                        else
                        {
                            progressArgs.SubmissionOutcome = Convert.ToString(authenticationResult);
                        }
                    }
                    else
                    {
                        LogStatusMessage("No reports to submit.", Color.Black);
                    }
                }





                // Big-data files are processed even when the reports folder above failed. A
                // failure here replaces the outcome recorded above.
                if (System.IO.Directory.Exists(_appPath + "bigdatareports"))
                {
                    string[] bigDatareportFiles = System.IO.Directory.GetFiles(_appPath + "bigdatareports");

                    if (!(bigDatareportFiles.Length == 0))
                    {
                        string authenticationTicket = string.Empty;
                        string authenticationResult = GetAuthenticationTicket(ref authenticationTicket, true).ToUpper();

                        if (authenticationResult == "SUCCESS")
                        {
                            // A user record is fetched with the typed username and the ticket, and
                            // its UserApiKeyDetail.UserApiKey.ApiKey authorizes each post. The
                            // dynamic access is resolved at run time, so a response without that
                            // path throws RuntimeBinderException.
                            dynamic secretobj = JsonConvert.DeserializeObject<dynamic>(BUS.ChemicalLubeSensor.GetUser(txtUsername.Text, authenticationTicket));



                            foreach (string CHEMreportFile in bigDatareportFiles)
                            {
                                string CHEMreportContent = string.Empty;
                                using (StreamReader fileReader = System.IO.File.OpenText(CHEMreportFile))
                                {
                                    CHEMreportContent = fileReader.ReadToEnd();
                                }

                                if (!string.IsNullOrEmpty(CHEMreportContent))
                                {

                                    String x = BUS.ChemicalLubeSensor.Post(CHEMreportContent, (string)secretobj.UserApiKeyDetail.UserApiKey.ApiKey);
                                    // A reply with a non-empty SequenceNumber counts as accepted;
                                    // the file is deleted and the last-filed time updated. Any
                                    // other reply stops the loop, and its raw text, upper-cased,
                                    // becomes the outcome. ProgressChanged acts on that text only
                                    // when it equals one of its five status words.
                                    KinesisResponse response = JsonConvert.DeserializeObject<KinesisResponse>(x);

                                    if (response != null && !String.IsNullOrEmpty(response.SequenceNumber))
                                    {
                                        LogStatusMessage("Successfully submitted " + response.SequenceNumber, Color.Green);

                                        My.Settings.Default.LastWorkflowReportFiledUTC = System.DateTime.UtcNow;
                                        System.IO.File.Delete(CHEMreportFile);

                                        _downstreamSystem?.SuccessfulUpload();
                                    }
                                    else
                                    {
                                        progressArgs.SubmissionOutcome = x.ToUpper();
                                        break;
                                    }
                                }
                                System.Threading.Thread.Sleep(1000);
                            }
                            LogStatusMessage("Submitted all CHEM workflow reports created.", Color.Black);
                        }
                        else
                        {
                            progressArgs.SubmissionOutcome = Convert.ToString(authenticationResult);
                        }

                    }
                    else
                    {
                        LogStatusMessage("No BIG DATA reports to submit.", Color.Black);
                    }
                }




            }

            // 100 is the only progress value ever reported, and it carries the outcome.
            // ReportProgress needs WorkerReportsProgress, which the designer sets. SUCCESS is also
            // what arrives when the API was marked unreachable and nothing was tried.
            bwWorkflowReportSubmission.ReportProgress(100, progressArgs);
        }

        /// <summary>
        /// Runs on the thread that started the worker, which is the UI thread through the timer, so
        /// CheckApiAccess can restart timers and swap the tray icon from here. Any of the five
        /// failure words triggers an immediate reachability check. NAME RESOLUTION FAILURE from a
        /// ticket attempt is not among them, so it waits for the regular poll.
        /// </summary>
        public void bwWorkflowReportSubmission_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 100)
            {
                SubmissionProgressArgs submissionProgressArgs = (SubmissionProgressArgs)e.UserState;
                string submissionOutcome = submissionProgressArgs.SubmissionOutcome;

                switch (submissionOutcome)
                {
                    case "CONNECT FAILURE":
                    case "PROTOCOL ERROR":
                    case "WEB EXCEPTION":
                    case "INVALID CREDENTIALS":
                    case "GENERAL ERROR":
                        {
                            CheckApiAccess();
                            break;
                        }
                }

            }
        }

        /// <summary>
        /// Shown after every pass, whether or not uploads succeeded.
        /// </summary>
        public void bwWorkflowReportSubmission_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            LogStatusMessage("Running...", Color.Black);
        }

        /// <summary>
        /// The designer sets a 120-second interval. RunWorkerAsync throws on a busy worker, so a
        /// tick that arrives while the previous pass is still uploading is skipped.
        /// </summary>
        public void tmrWorkflowReportSubmission_Tick(object sender, System.EventArgs e)
        {
            if (!bwWorkflowReportSubmission.IsBusy)
            {
                LogStatusMessage("Attempting to submit workflow reports if any exist.", Color.Black);
                bwWorkflowReportSubmission.RunWorkerAsync();
            }
        }

        /// <summary>
        /// The central capture pass. It runs on the capture worker and also directly on the UI
        /// thread from the force button. It may refresh definitions, then walks a copy of the
        /// workflow list. Workflows with pipe keys go to field-level capture, CSV types to
        /// CollectCSVReports, and the rest read each field from a single data source into a report
        /// file and advance their due date. The list, with its new due dates, is then saved.
        /// Nothing runs while _writeToDisk is false.
        /// </summary>
        public void CaptureWorkflow()
        {
            if (_writeToDisk)
            {
                if (_apiIsAccessible)
                {
                    // Refreshes when forced or when the last accepted report is 120 minutes or
                    // more old. For example, with the last report filed at 10:00 UTC, a pass at
                    // 12:00 gives exactly 120 and the refresh runs.
                    if (_overrideCaptureRules || (System.DateTime.UtcNow - My.Settings.Default.LastWorkflowReportFiledUTC).TotalMinutes >= 120)
                    {
                        GetWorkflowReportDefinitions(false);
                    }
                }

                if (_workflowList != null && _workflowList.Count > 0)
                {
                    // The loop walks a copy because ProcessFieldLevelConfiguredCapture assigns
                    // entries into _workflowList during the loop, and modifying a List<T> inside
                    // foreach over that same list throws.
                    foreach (MachineConnectedWorkflow workflow in _workflowList.ToList())
                    {
                        // Workflows without a schedule unit are never captured here.
                        if (!(string.IsNullOrWhiteSpace(workflow.ScheduledCalendarUnit)))
                        {
                            // handling the scenario where the configured capture is occuring at the field level and not at the workflow level
                            // we search for the keys containing the vertical char; Wonderware keys (tag|TYPE) hold one too but are read at the workflow level
                            if (!string.Equals(workflow.InterfaceType, "WONDERWARE", StringComparison.OrdinalIgnoreCase) && workflow.WorkflowFields.Any(wff => !String.IsNullOrWhiteSpace(wff.Key) && wff.Key.Contains("|") && wff.Key.Split('|').Length >= 2))
                            {
                                // Apart from the one interface type excluded by name, a single
                                // field key holding a pipe with at least two parts sends the whole
                                // workflow down the field-level path.
                                try
                                {
                                    // Field-level capture runs only when schedules come from the
                                    // server and the due date has passed, or when forced. With
                                    // server scheduling off it never runs on its own.
                                    bool captureSpecificWorkflow = false;

                                    if (My.Settings.Default.WorkflowScheduledFromMS)
                                    {
                                        // if scheduled from MS let the machine check the schedule before sending a request
                                        captureSpecificWorkflow = workflow.ScheduledDueDateUTC <= System.DateTime.UtcNow;
                                    }

                                    if (_overrideCaptureRules)
                                    {
                                        captureSpecificWorkflow = true;
                                    }

                                    if (captureSpecificWorkflow)
                                    {
                                        ProcessFieldLevelConfiguredCapture(workflow);
                                    }

                                    // continue skips the workflow-level branch below whether or
                                    // not capture ran. The catch audits a failure and moves on to
                                    // the next workflow.
                                    continue;
                                }
                                catch (Exception exc)
                                {
                                    WriteAuditEntry(string.Format("Exception raised attempting to process field level configuration for workflow id {0}: {1}", workflow.WorkflowId, exc.ToString()));
                                    continue;
                                }
                            }

                            // Workflows scheduled "once" and workflows without an interface type
                            // are skipped entirely.
                            if (!(string.IsNullOrWhiteSpace(workflow.InterfaceType)) && workflow.ScheduledCalendarUnit.ToLower() != "once")
                            {
                                bool captureWorkflow = false;
                                bool downstreamSystemInitialized = false;
                                // With server scheduling, readiness depends on the due date alone.
                                // Otherwise a data source is built now and asked whether data is
                                // ready, and that source is reused below instead of being built a
                                // second time.
                                if (My.Settings.Default.WorkflowScheduledFromMS)
                                {
                                    // if scheduled from MS let the machine check the schedule before sending a request
                                    captureWorkflow = workflow.ScheduledDueDateUTC <= System.DateTime.UtcNow;
                                }
                                else
                                {
                                    try
                                    {
                                        _downstreamSystem = InitializeDownstreamSystem(workflow.InterfaceType, workflow.InterfaceParameters, workflow.AssetId);
                                        downstreamSystemInitialized = true;
                                        captureWorkflow = _downstreamSystem.CheckDataReady(true);
                                    }
                                    catch (Exception exc)
                                    {
                                        WriteAuditEntry("Exception raised attempting to initialize downstream system: " + exc.ToString());
                                        // A source that fails to build or to answer is audited,
                                        // and the workflow is skipped for this pass.
                                        continue;
                                    }
                                }

                                if (_overrideCaptureRules)
                                {
                                    captureWorkflow = true;
                                }

                                if (captureWorkflow)
                                {
                                    // add special handling for the CSV interface
                                    if (workflow.InterfaceType.ToUpper().StartsWith("CSV"))
                                    {
                                        // CSV workflows read files instead of a live source, and
                                        // CollectCSVReports advances the due date itself.
                                        CollectCSVReports(workflow);
                                    }
                                    else
                                    {
                                        if (!downstreamSystemInitialized)
                                        {
                                            try
                                            {
                                                _downstreamSystem = InitializeDownstreamSystem(workflow.InterfaceType, workflow.InterfaceParameters, workflow.AssetId);
                                            }
                                            catch (Exception exc)
                                            {
                                                WriteAuditEntry("Exception raised attempting to initialize downstream system: " + exc.ToString());
                                                continue;
                                            }
                                        }

                                        // ReportDate is also the instant used below to push the
                                        // due date forward.
                                        WorkflowReport report = new WorkflowReport()
                                        {
                                            AssetId = workflow.AssetId,
                                            WorkflowId = workflow.WorkflowId,
                                            ReportId = -1,
                                            ReportAuthorId = Guid.Empty,
                                            ReportAuthorUsername = My.Settings.Default.Username,
                                            ReportDate = System.DateTime.UtcNow,
                                        };
                                        // A field whose read throws or returns blank is still
                                        // added with a null or blank value and an audit entry, so
                                        // the report holds one item for every keyed field.
                                        foreach (WorkflowField wfField in workflow.WorkflowFields)
                                        {
                                            if (!(string.IsNullOrWhiteSpace(wfField.Key)))
                                            {
                                                string wfFieldValue = null;
                                                try
                                                {
                                                    wfFieldValue = _downstreamSystem.GetRealTimeDataPoint(wfField.Key);
                                                    if (string.IsNullOrWhiteSpace(wfFieldValue))
                                                    {
                                                        WriteAuditEntry(string.Format("The workflow \"{0}\" has a field \"{1}\" with the key \"{2}\" that did not return a value from the data point when requested.", workflow.WorkflowTitle, wfField.FieldTitle, wfField.Key));
                                                    }
                                                }
                                                catch (Exception exc)
                                                {
                                                    WriteAuditEntry(string.Format("Exception raised attempting to get data point ({0}|{1}|{2}) from downstream system: " + exc.ToString(), workflow.WorkflowTitle, wfField.FieldTitle, wfField.Key));
                                                }

                                                report.ReportData.Add(new WorkflowReportDataItem() { WorkflowFieldId = wfField.ID, Key = wfField.Key, Value = wfFieldValue });
                                            }
                                        }

                                        // The name combines workflow id and UTC ticks, for example
                                        // wf42_638000000000000000.json, so names within one
                                        // workflow sort by capture time.
                                        string fileName = "wf" + workflow.WorkflowId.ToString() + "_" + System.DateTime.UtcNow.Ticks.ToString() + ".json";
                                        if (!System.IO.Directory.Exists(_appPath + "reports"))
                                        {
                                            System.IO.Directory.CreateDirectory(_appPath + "reports");
                                        }

                                        // The path is joined with a backslash, which assumes a
                                        // Windows file layout under _appPath.
                                        using (System.IO.StreamWriter fileWriter = System.IO.File.CreateText(_appPath + "reports" + @"\" + fileName))
                                        {
                                            fileWriter.Write(JsonConvert.SerializeObject(report, global::Newtonsoft.Json.Formatting.Indented));
                                        }

                                        // calculate the next scheduled date for this workflow before it is persisted
                                        if (!_overrideCaptureRules)
                                        {
                                            // The due date steps forward by whole periods until it
                                            // passes the report time, so missed slots are skipped
                                            // rather than captured later. Example: due 09:00,
                                            // every 15 minutes, report at 10:07 gives 09:15,
                                            // 09:30, 09:45, 10:00 and then 10:15.
                                            // ScheduledFrequency must be positive for the loop to
                                            // end, and an unrecognized unit leaves the date
                                            // unchanged.
                                            if (workflow.ScheduledCalendarUnit.ToLower() == "minutes")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddMinutes(workflow.ScheduledFrequency);
                                                }
                                            }
                                            else if (workflow.ScheduledCalendarUnit.ToLower() == "hours")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddHours(workflow.ScheduledFrequency);
                                                }
                                            }
                                            else if (workflow.ScheduledCalendarUnit.ToLower() == "days")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddDays(workflow.ScheduledFrequency);
                                                }
                                            }
                                            else if (workflow.ScheduledCalendarUnit.ToLower() == "weeks")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    // Weeks are converted to days, so a frequency of 2
                                                    // adds 14 days per step.
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddDays(workflow.ScheduledFrequency * 7);
                                                }
                                            }
                                            else if (workflow.ScheduledCalendarUnit.ToLower() == "months")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddMonths(LegacyTypeConverter.ToInt32(workflow.ScheduledFrequency));
                                                }
                                            }
                                            else if (workflow.ScheduledCalendarUnit.ToLower() == "years")
                                            {
                                                while (workflow.ScheduledDueDateUTC <= report.ReportDate)
                                                {
                                                    workflow.ScheduledDueDateUTC = workflow.ScheduledDueDateUTC.AddYears(LegacyTypeConverter.ToInt32(workflow.ScheduledFrequency));
                                                }
                                            }
                                        }

                                        // Runs for every workflow captured here, forced or not,
                                        // after all its fields have been read.
                                        _downstreamSystem.DataTransferComplete();
                                    }
                                }
                            }
                        }
                    }
                    // One write after the loop saves every advanced due date, and the offline
                    // start-up reloads them from this file.
                    PersistWorkflowList();
                    LogStatusMessage("Captured all applicable workflow data and created reports.", Color.Black);
                }
                else
                {
                    // Reached when the list is null or empty, which also covers an offline start
                    // without a cached file.
                    LogStatusMessage("No workflows configured to capture data.", Color.Red);
                }
            }
        }

        /// <summary>
        /// Handles workflows whose field keys look like TYPE|param1|...|field. Fields are grouped
        /// by everything before the last pipe, and each group builds its own data source from the
        /// type and numbered parameters and reads all its field names in one call. Values are
        /// merged by field name into one report in reports. The due date then advances as in
        /// CaptureWorkflow, and the list is saved.
        /// </summary>
        private void ProcessFieldLevelConfiguredCapture(MachineConnectedWorkflow wf)
        {
            // we only want the unique interface values
            List<string> interfaceKeys = new List<string>();
            // Only keys with a pipe and at least two parts take part; plain keys in the same
            // workflow are ignored here.
            wf.WorkflowFields.Where(wff => !String.IsNullOrWhiteSpace(wff.Key) && wff.Key.Contains("|") && wff.Key.Split('|').Length >= 2)
                .ToList()
                .ForEach(wff =>
                {
                    // For the key X|p|q|tag the interface key is X|p|q, which every field on the
                    // same source shares; each interface key is kept once.
                    string interfaceKey = wff.Key.Substring(0, wff.Key.LastIndexOf('|'));
                    if (!interfaceKeys.Contains(interfaceKey))
                    {
                        interfaceKeys.Add(interfaceKey);
                    }
                });

            // build a collection to hold all of the fields across interface registration keys
            Dictionary<string, string> accumulatedFieldValues = new Dictionary<string, string>();

            // for each interface key we build a request for a new downstream system with each specific field key value to capture and aggregate the results
            for (int i = 0; i < interfaceKeys.Count(); i++)
            {
                string interfaceKey = interfaceKeys[i];
                List<string> registrationKeyFieldsForInterface = new List<string>();
                Dictionary<string, string> requestParameters = new Dictionary<string, string>();

                // Fields are gathered by prefix, and only the part after the last pipe is
                // requested, with duplicate names removed.
                var wffsForInterface = wf.WorkflowFields.Where(wff => !String.IsNullOrWhiteSpace(wff.Key) && wff.Key.StartsWith(interfaceKey)).ToList();

                if (wffsForInterface.Any())
                {
                    for (int ik = 0; ik < wffsForInterface.Count(); ik++)
                    {
                        string regFieldKey = wffsForInterface[ik].Key.Substring(wffsForInterface[ik].Key.LastIndexOf('|') + 1);
                        if (!registrationKeyFieldsForInterface.Contains(regFieldKey))
                        {
                            registrationKeyFieldsForInterface.Add(regFieldKey);
                        }
                    }

                    if (registrationKeyFieldsForInterface.Any())
                    {
                        // we need to construct a new downstream system config based on the interface key
                        // we use double pipes to capture the non-password registration key for most instruments
                        string[] interfaceKeyRay = interfaceKey.Split('|');

                        Dictionary<string, string> interfaceKeyParams = new Dictionary<string, string>();
                        // The parts after the type become param1, param2 and so on, in order.
                        // X|a|b|tag gives param1 "a" and param2 "b", the names that the controller
                        // branches of InitializeDownstreamSystem read.
                        for (int j = 1; j < interfaceKeyRay.Length; j++)
                        {
                            interfaceKeyParams.Add(string.Format("param{0}", j), interfaceKeyRay[j]);
                        }

                        // Asset id 0 is passed for every group. A build failure or a null result
                        // throws out to CaptureWorkflow's catch, which audits it and skips the
                        // whole workflow for this pass, so no report is written and the due date
                        // stays put.
                        var dSystem = InitializeDownstreamSystem(interfaceKeyRay[0], interfaceKeyParams, 0);
                        var retrievedValues = dSystem.GetRealTimeDataPoints(registrationKeyFieldsForInterface);
                        foreach (var kvp in retrievedValues)
                        {
                            // Merging by bare field name keeps the first value read when two
                            // sources share a field name, and every report item with that name
                            // then receives that value.
                            if (!accumulatedFieldValues.ContainsKey(kvp.Key))
                            {
                                accumulatedFieldValues.Add(kvp.Key, kvp.Value);
                            }
                        }

                        // Each group's source is closed as soon as its values have been read,
                        // before the next group is built.
                        dSystem.DataTransferComplete();
                    }
                }
            }
            LogStatusMessage("Creating field-level configured report.", Color.Black);
            WorkflowReport tmpReport = new WorkflowReport()
            {
                AssetId = wf.AssetId,
                WorkflowId = wf.WorkflowId,
                ReportId = -1,
                ReportAuthorId = Guid.Empty,
                ReportAuthorUsername = My.Settings.Default.Username,
                ReportDate = System.DateTime.UtcNow,
            };

            // Only pipe-keyed fields go into this report; a plain field in the same workflow is
            // left out.
            foreach (WorkflowField wfField in wf.WorkflowFields)
            {
                if (!String.IsNullOrWhiteSpace(wfField.Key) && wfField.Key.Contains("|") && wfField.Key.Split('|').Length >= 2)
                {
                    string wfFieldValue = null;
                    string regFieldKey = wfField.Key.Substring(wfField.Key.LastIndexOf('|') + 1);

                    if (accumulatedFieldValues.ContainsKey(regFieldKey))
                    {
                        wfFieldValue = accumulatedFieldValues[regFieldKey];
                        if (string.IsNullOrWhiteSpace(wfFieldValue))
                        {
                            WriteAuditEntry(string.Format("The workflow \"{0}\" has a field \"{1}\" with the key \"{2}\" that did not return a value from the data point when requested.", wf.WorkflowTitle, wfField.FieldTitle, wfField.Key));
                        }
                    }
                    else
                    {
                        // A field with no returned value is still added with a null value and an
                        // audit entry.
                        WriteAuditEntry(string.Format("The workflow \"{0}\" has a field \"{1}\" with the key \"{2}\" that did not return a value from the data point when requested.", wf.WorkflowTitle, wfField.FieldTitle, wfField.Key));
                    }

                    tmpReport.ReportData.Add(new WorkflowReportDataItem() { WorkflowFieldId = wfField.ID, Key = wfField.Key, Value = wfFieldValue });
                }
            }

            // Uses the same wf<id>_<ticks>.json naming as workflow-level reports, so the upload
            // worker sends both kinds alike.
            string tmpFileName = "wf" + wf.WorkflowId.ToString() + "_" + System.DateTime.UtcNow.Ticks.ToString() + ".json";
            if (!System.IO.Directory.Exists(_appPath + "reports"))
            {
                System.IO.Directory.CreateDirectory(_appPath + "reports");
            }

            using (System.IO.StreamWriter fileWriter = System.IO.File.CreateText(_appPath + "reports" + @"\" + tmpFileName))
            {
                fileWriter.Write(JsonConvert.SerializeObject(tmpReport, global::Newtonsoft.Json.Formatting.Indented));
            }

            // calculate the next scheduled date for this workflow before it is persisted
            if (!_overrideCaptureRules)
            {
                // Steps the due date past the report time as CaptureWorkflow does; a positive
                // frequency is required for the loop to end.
                if (wf.ScheduledCalendarUnit.ToLower() == "minutes")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddMinutes(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "hours")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddHours(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "days")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddDays(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "weeks")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddDays(wf.ScheduledFrequency * 7);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "months")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddMonths(LegacyTypeConverter.ToInt32(wf.ScheduledFrequency));
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "years")
                {
                    while (wf.ScheduledDueDateUTC <= tmpReport.ReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddYears(LegacyTypeConverter.ToInt32(wf.ScheduledFrequency));
                    }
                }

                // wf came from the copy made in CaptureWorkflow but is the same object, so this
                // assignment by id stores it in the live list. The list is then saved at once,
                // without waiting for the end of the pass.
                for (int wfi = 0; wfi < _workflowList.Count(); wfi++)
                {
                    if (_workflowList[wfi].WorkflowId == wf.WorkflowId)
                    {
                        _workflowList[wfi] = wf;
                        break;
                    }
                }

                PersistWorkflowList();
                LogStatusMessage(string.Format("Updated workflow report next scheduled due date to {0}.", wf.ScheduledDueDateUTC), Color.Black);
            }
        }

        /// <summary>
        /// Turns each file in FILES_PATH into reports, oldest creation time first. A .csv missing a
        /// required column is moved to the error folder. Otherwise each row becomes either a sensor
        /// report in bigdatareports or a regular report in reports. Every file still present
        /// afterwards, including non-CSV files, is copied to the processed or unprocessed folder
        /// and deleted. An HTML log built along the way is mailed at the end when persistLogFile is
        /// set.
        /// </summary>
        private void CollectCSVReports(MachineConnectedWorkflow wf)
        {

            CheckCSVDirectories();




            // A null type counts as empty. A type containing both CSV and CHEM selects the sensor
            // layout, in which only MC_ fields are used and each column is named by the field's
            // DefaultValues.
            string Type = wf.InterfaceType ?? "";
            bool isChemFile = Type.ToUpper().Contains("CSV") && Type.ToUpper().Contains("CHEM");



            string bigdata = "FALSE";
            if (wf.InterfaceParameters.ContainsKey("BIG_DATA"))
            {
                bigdata = wf.InterfaceParameters["BIG_DATA"] ?? "";
            }


            // BIG_DATA accepts TRUE, T, YES, Y or 1 in any case. Any other value, or no entry at
            // all, produces regular reports.
            bool bigdataFilesFormat = !string.IsNullOrWhiteSpace(bigdata) && (bigdata.ToUpper() == "TRUE" || bigdata.ToUpper() == "T" || bigdata.ToUpper() == "YES" || bigdata.ToUpper() == "Y" || bigdata.ToUpper() == "1");

            // FILES_PATH is read with the indexer, so a workflow without that entry throws
            // KeyNotFoundException.
            string csvFilePath = Convert.ToString(wf.InterfaceParameters["FILES_PATH"]);

            // Starts 15 minutes ahead of now, so the due date always moves past now plus 15
            // minutes even when no row has a later Timestamp. Example: at 10:00, with an hourly
            // schedule due 09:00, it steps to 10:00 and then 11:00. A sensor row with a later
            // Timestamp pushes it further.
            DateTime lastMaxReportDate = System.DateTime.UtcNow.AddMinutes(15);


            String htmlBody = "<!DOCTYPE html><html><head><style>table{font-family: arial, sans-serif;border-collapse: collapse;width: 100%;}td,th{border: 1px solid #dddddd;text-align: left;padding: 8px;}tr:nth-child(even) {background-color: #dddddd;}</style></head><body><p>Looking for any CSV files at " + (csvFilePath) + "</p>";


            LogStatusMessage("Looking for any CSV files at " + (csvFilePath), Color.Green);

            bool persistLogFile = false;
            if (System.IO.Directory.Exists(csvFilePath ?? ""))
            {
                // Files are ordered by creation time, so older files are turned into reports
                // first.
                List<FileInfo> files = new DirectoryInfo(csvFilePath ?? "").GetFiles()
                       .OrderBy(f => f.CreationTime)
                       .ToList();



                if (files.Count > 0)
                {
                    string authenticationTicket = string.Empty;
                    // Without a ticket the method returns before the schedule block, so the due
                    // date is not advanced and the files wait for the next pass.
                    if (GetAuthenticationTicket(ref authenticationTicket, true).ToUpper() != "SUCCESS")
                    {
                        // without a ticket the user can't be looked up; the files wait for the next capture
                        return;
                    }

                    // The user's LegacyId from the dynamic reply becomes each sensor report's
                    // UserId. This lookup happens before any file is touched.
                    dynamic secretobj = JsonConvert.DeserializeObject<dynamic>(BUS.ChemicalLubeSensor.GetUser(txtUsername.Text, authenticationTicket));
                    Guid userGuid = (Guid)secretobj.LegacyId;

                    htmlBody += String.Format("<p>Files found {0}</p>", files.Count);

                    foreach (FileInfo fi in files)
                    {
                        // A file that has disappeared since the listing is skipped.
                        if (!System.IO.File.Exists(fi.FullName))
                        {
                            LogStatusMessage("No new file at " + fi.FullName, Color.Green);
                            continue;
                        }

                        htmlBody += "<p>Cheking file extention for " + fi.FullName + "</p>";
                        string _filename = Path.GetFileName(fi.FullName);
                        string extension = Path.GetExtension(fi.FullName);
                        bool processedFilesExtentionCSV = true;

                        // The comparison is case-sensitive, so a file ending in .CSV takes the
                        // unexpected-extension path.
                        if (extension == ".csv")
                        {


                            htmlBody += "<p>Processing a CSV file.</p>";

                            persistLogFile = isChemFile;
                            htmlBody += "<p>Loading filename " + _filename + "</p>";



                            LogStatusMessage("wf type: " + (isChemFile ? "CHEM" : "NOT CHEM"), Color.Green);

                            // The file is loaded into a DataTable, whose columns are matched
                            // against field names below.
                            System.Data.DataTable dictionary = BUS.ChemicalLubeSensor.FromCSV(fi.FullName);


                            htmlBody += String.Format("<p>File {0} contains items {1}</p>", _filename, dictionary.Rows.Count);

                            // grab the list of fields applicable to CHEM sensor CSV files

                            var wfFields = wf.WorkflowFields.ToList();

                            if (isChemFile)
                            {
                                // With CHEM, only fields whose Key starts with MC_ are required
                                // and written.
                                wfFields = wf.WorkflowFields.Where(c => c.Key.StartsWith("MC_")).ToList();
                            }

                            bool csvIsValid = false;
                            //all fields should contain in csv file 
                            foreach (WorkflowField wfField in wfFields)
                            {
                                // Every required column is checked, and each missing one writes
                                // its own audit entry before the file is moved.
                                if (!dictionary.Columns.Contains(isChemFile ? wfField.DefaultValues : wfField.Key))
                                {
                                    string message = "File " + _filename + " does not contain data for the \"" + wfField.FieldTitle + "\" field [" + wf.WorkflowTitle + "].  Unable to process file; moving to C:\\temp\\csv-error\\";
                                    htmlBody += "<p>" + message + "</p>";
                                    WriteAuditEntry(message);
                                    csvIsValid = true;
                                }
                            }

                            if (csvIsValid)
                            {


                                // When a file of the same name is already in the error folder, the
                                // copy gets a UTC-ticks prefix, so data.csv becomes
                                // <ticks>_data.csv and nothing is overwritten.
                                string copypath = System.IO.File.Exists(@"C:\temp\csv-error\" + _filename) ? "C:\\temp\\csv-error\\" + DateTime.UtcNow.Ticks + "_" + _filename : "C:\\temp\\csv-error\\" + _filename;

                                System.IO.File.Copy(fi.FullName, copypath);

                                LogStatusMessage("Copied file " + fi.FullName + " to " + copypath + " location.", Color.Green);
                                htmlBody += "<p>Copied file " + fi.FullName + " to " + copypath + " location.</p>";

                                // The source is deleted after the copy, and continue skips the
                                // move below, so the file ends up only in the error folder.
                                System.IO.File.Delete(fi.FullName);
                                continue;
                            }



                            // we have at least one row for each
                            Guid batchGuid = Guid.NewGuid();
                            int rowCount = 0;
                            foreach (System.Data.DataRow row in dictionary.Rows)
                            {

                                rowCount++;

                                if (bigdataFilesFormat)
                                {
                                    WorkFlowReportSensor report = new WorkFlowReportSensor()
                                    {
                                        AssetId = wf.AssetId,
                                        WorkflowId = wf.WorkflowId,
                                        ReportId = System.Guid.NewGuid(),
                                        UserId = userGuid,
                                    };

                                    htmlBody += String.Format("<p>Generating workflow report model for report id {0}</p>", report.ReportId);

                                    foreach (WorkflowField wfField in wfFields)
                                    {
                                        // A field whose DefaultValues is exactly "Timestamp" is
                                        // not stored as data. Its parsed value fills the
                                        // collection date parts and can raise lastMaxReportDate.
                                        // Convert.ToDateTime parses with the current culture.
                                        if (wfField.DefaultValues == "Timestamp")
                                        {
                                            var FieldValue = Convert.ToDateTime(row[wfField.DefaultValues].ToString());

                                            report.CollectionDateTime = FieldValue;
                                            report.CollectionDate = FieldValue.Date.ToShortDateString();
                                            report.CollectionDay = FieldValue.Day;
                                            report.CollectionHour = FieldValue.Hour;
                                            report.CollectionMinute = FieldValue.Minute;
                                            report.CollectionMonth = FieldValue.Month;
                                            report.CollectionYear = FieldValue.Year;
                                            // "HH:mm" gives a 24-hour time, for example 14:05.
                                            report.CollectionTime = FieldValue.ToString("HH:mm");

                                            if (FieldValue > lastMaxReportDate)
                                                lastMaxReportDate = FieldValue;

                                            continue;
                                        }
                                        var Value = row[wfField.DefaultValues];
                                        // Values of fields with FieldType 2 are converted to
                                        // double, so a non-numeric cell throws out of this method.
                                        // Other fields keep the raw cell object.
                                        report.ReportData.Add(new ReportDatum() { WorkflowFieldId = wfField.ID, Value = wfField.FieldType == 2 ? (Object)Convert.ToDouble(Value) : Value });
                                    }

                                    // One batch id serves the whole file, but it is attached only
                                    // when the file has more than three rows. With 5 rows, all
                                    // five get the id and only row 5 is flagged as the last entry;
                                    // with 3 rows, none get an id.
                                    if (dictionary.Rows.Count > 3)
                                    {
                                        report.BatchId = batchGuid;
                                        if (rowCount == dictionary.Rows.Count)
                                        {
                                            report.BatchLastEntry = true;
                                        }
                                    }


                                    // The serialized report becomes the Data string of a
                                    // KinesisObject. The wrapper is saved to bigdatareports, where
                                    // the report worker posts it later.
                                    KinesisObject kinesisObj = new KinesisObject();
                                    kinesisObj.Data = JsonConvert.SerializeObject(report);

                                    if (!System.IO.Directory.Exists(_appPath + "bigdatareports"))
                                    {
                                        System.IO.Directory.CreateDirectory(_appPath + "bigdatareports");
                                    }

                                    // The extra GUID keeps names apart when several rows are
                                    // written within the same tick.
                                    string CHEMreportFileName = string.Format("wf{0}_{1}_{2}.json", wf.WorkflowId, System.DateTime.UtcNow.Ticks, System.Guid.NewGuid().ToString("N"));
                                    LogStatusMessage("file " + CHEMreportFileName, Color.Green);
                                    using (System.IO.StreamWriter fileWriter = System.IO.File.CreateText(_appPath + "bigdatareports" + @"\" + CHEMreportFileName))
                                    {
                                        fileWriter.Write(JsonConvert.SerializeObject(kinesisObj, global::Newtonsoft.Json.Formatting.Indented));
                                    }
                                    htmlBody += "<p>Saving json in reports to process location, job will pick up and process them.</p>";

                                    LogStatusMessage("completed", Color.Green);

                                }
                                else
                                {
                                    WorkflowReport report = new WorkflowReport()
                                    {
                                        AssetId = wf.AssetId,
                                        WorkflowId = wf.WorkflowId,
                                        ReportId = -1,
                                        ReportAuthorId = Guid.Empty,
                                        ReportAuthorUsername = My.Settings.Default.Username,
                                        ReportDate = System.DateTime.UtcNow,
                                    };

                                    foreach (WorkflowField wfField in wfFields)
                                    {
                                        if (!(string.IsNullOrWhiteSpace(wfField.Key)))
                                        {
                                            string wfFieldValue = null;
                                            try
                                            {
                                                // DBNull cells leave the value null, and the item is
                                                // still added with an audit note.
                                                if (!row.IsNull(wfField.Key))
                                                {
                                                    wfFieldValue = row[wfField.Key].ToString();
                                                }

                                                if (string.IsNullOrWhiteSpace(wfFieldValue))
                                                {
                                                    WriteAuditEntry("The workflow \"" + wf.WorkflowTitle + "\" has a field \"" + wfField.FieldTitle + "\" with the key \"" + wfField.Key + "\" that did not return a value in the CSV file.");
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                WriteAuditEntry(string.Format("Exception raised attempting to get data point ({0}|{1}|{2}) from CSV file: {3}", wf.WorkflowTitle, wfField.FieldTitle, wfField.Key, exc));
                                            }

                                            report.ReportData.Add(new WorkflowReportDataItem() { WorkflowFieldId = wfField.ID, Key = wfField.Key, Value = wfFieldValue });
                                        }
                                    }

                                    string fileName = string.Format("wf{0}_{1}_{2}.json", wf.WorkflowId, System.DateTime.UtcNow.Ticks, System.Guid.NewGuid().ToString("N"));
                                    if (!System.IO.Directory.Exists(_appPath + "reports"))
                                    {
                                        System.IO.Directory.CreateDirectory(_appPath + "reports");
                                    }

                                    using (System.IO.StreamWriter fileWriter = System.IO.File.CreateText(_appPath + "reports" + @"\" + fileName))
                                    {
                                        fileWriter.Write(JsonConvert.SerializeObject(report, global::Newtonsoft.Json.Formatting.Indented));
                                    }
                                }
                            }
                        }
                        else
                        {
                            LogStatusMessage("Unexpected file extention found " + fi.FullName, Color.Red);
                            htmlBody += "<p>Unexpected file extention found " + fi.FullName + ".</p>";
                            persistLogFile = true;
                            processedFilesExtentionCSV = false;
                        }

                        // Files still present here are CSVs that passed validation or files with
                        // other extensions; CSVs that failed validation were already moved and
                        // deleted.
                        if (System.IO.File.Exists(fi.FullName))
                        {
                            // Validated CSVs go to csv-processed and every other file to
                            // csv-un-processed, with the same ticks prefix applied on a name
                            // clash.
                            string moveToLocation = processedFilesExtentionCSV ? "c:\\temp\\csv-processed\\" : "c:\\temp\\csv-un-processed\\";
                            string moveToLogName = processedFilesExtentionCSV ? "csv-processed" : "csv-un-processed";

                            if (!System.IO.Directory.Exists(moveToLocation))
                            {
                                System.IO.Directory.CreateDirectory(moveToLocation);
                            }

                            // The folder is checked again after creation. If it still does not
                            // exist, the file is deleted without a copy.
                            if (System.IO.Directory.Exists(moveToLocation))
                            {
                                string saveFileLocation = System.IO.File.Exists(moveToLocation + _filename) ? moveToLocation + System.DateTime.UtcNow.Ticks.ToString() + "_" + _filename : moveToLocation + _filename;

                                System.IO.File.Copy(fi.FullName, saveFileLocation);

                                LogStatusMessage("Copied file " + saveFileLocation + " to " + moveToLogName + " location.", Color.Green);
                                htmlBody += "<p>Copied file " + saveFileLocation + " to " + moveToLogName + " location.</p>";
                            }

                            System.IO.File.Delete(fi.FullName);

                            LogStatusMessage("Processed, so deleting file " + fi.FullName, Color.Green);
                            htmlBody += "<p>Processed, so deleting file " + fi.FullName + ".</p>";
                        }
                    } //foreach (FileInfo fi in files)
                    htmlBody += "<p>If any data is in location, machineconnect will submit sooner.</p>";
                }
                else
                {
                    LogStatusMessage("No new files at " + csvFilePath, Color.Green);
                }
            }
            else
            {
                // A missing folder sets persistLogFile, so an alert mail goes out, and the
                // schedule block below still runs.
                LogStatusMessage(string.Format("ALERT: Machine connect running location for asset: {0}_{1}_{2} dont found location to look for files at {3}", wf.AssetId, wf.AssetClassName, wf.WorkflowTitle, csvFilePath), Color.Red);
                htmlBody += string.Format("<p>ALERT: Machine connect running location for asset: {0}_{1}_{2} dont found location to look for files at {3}</p>", wf.AssetId, wf.AssetClassName, wf.WorkflowTitle, csvFilePath);
                persistLogFile = true;
            }

            htmlBody += "<br/></body></html>";

            //calculate next date with last date calculated time for reports
            if (!_overrideCaptureRules)
            {
                // Runs even when no files were found or the folder was missing, so an empty poll
                // still moves the due date past now plus 15 minutes. A forced capture leaves the
                // date alone.
                if (wf.ScheduledCalendarUnit.ToLower() == "minutes")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddMinutes(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "hours")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddHours(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "days")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddDays(wf.ScheduledFrequency);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "weeks")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddDays(wf.ScheduledFrequency * 7);
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "months")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddMonths(LegacyTypeConverter.ToInt32(wf.ScheduledFrequency));
                    }
                }
                else if (wf.ScheduledCalendarUnit.ToLower() == "years")
                {
                    while (wf.ScheduledDueDateUTC <= lastMaxReportDate)
                    {
                        wf.ScheduledDueDateUTC = wf.ScheduledDueDateUTC.AddYears(LegacyTypeConverter.ToInt32(wf.ScheduledFrequency));
                    }
                }
            }

            // persistLogFile holds the value from the last file handled, which is true for a CHEM
            // csv or another extension, or it is true because the folder was missing. The subject
            // combines asset id, class name, workflow title and UTC time.
            if (persistLogFile)
            {
                MailMessage mail = new MailMessage();
                mail.To.Add("ops.alerts@mail.example");
                mail.CC.Add("ops.cc@mail.example");
                mail.Body = htmlBody;
                mail.Subject = String.Format("Machine Connect '{0}_{1}_{2}' log {3}", wf.AssetId, wf.AssetClassName, wf.WorkflowTitle, System.DateTime.UtcNow);
                mail.IsBodyHtml = true;
                BUS.ChemicalLubeSensor.AwsSendRawMail(mail, "postmaster@mail.example");
            }
        }


        /// <summary>
        /// Creates the fixed working folders under the temp root used for processed, unprocessed
        /// and error files. CreateDirectory does nothing for a folder that already exists, so the
        /// Exists checks only skip that call.
        /// </summary>
        private static void CheckCSVDirectories()
        {
            if (!Directory.Exists(@"C:\temp\"))
            {
                System.IO.Directory.CreateDirectory(@"C:\temp\");
            }

            if (!Directory.Exists(@"C:\temp\csv-processed\"))
            {
                System.IO.Directory.CreateDirectory(@"C:\temp\csv-processed\");
            }

            if (!Directory.Exists(@"C:\temp\csv-un-processed\"))
            {
                System.IO.Directory.CreateDirectory(@"C:\temp\csv-un-processed\");
            }

            if (!Directory.Exists(@"C:\temp\csv-error"))
            {
                System.IO.Directory.CreateDirectory(@"C:\temp\csv-error\");
            }
        }

        /// <summary>
        /// An exception that escapes CaptureWorkflow ends the pass. BackgroundWorker stores it in
        /// the completed event's Error, which the completion handler does not read.
        /// </summary>
        public void bwWorkflowCapture_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            CaptureWorkflow();
        }

        public void bwWorkflowCapture_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            LogStatusMessage("Running...", Color.Black);
        }

        /// <summary>
        /// The designer interval is 15 seconds, and a tick is skipped while a pass is still
        /// running. The disk-usage check disables this timer at 500 MB.
        /// </summary>
        public void tmrWorkflowCapture_Tick(object sender, System.EventArgs e)
        {
            if (!bwWorkflowCapture.IsBusy)
            {
                LogStatusMessage("Capturing applicable workflow reports and persisting to disk.", Color.Black);
                bwWorkflowCapture.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Follows the same queue pattern as reports: each file in audits is uploaded, deleted on
        /// SUCCESS or SERVER SIDE ERROR, and the loop stops at the first other result. There is no
        /// pause between files. Audit entries written during this pass, such as failure messages,
        /// land in the same folder and are sent on a later pass.
        /// </summary>
        public void bwAuditLogSubmission_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            SubmissionProgressArgs progressArgs = new SubmissionProgressArgs() { SubmissionOutcome = "SUCCESS" };

            if (_apiIsAccessible && Directory.Exists(_appPath + "audits"))
            {
                string[] auditLogFiles = Directory.GetFiles(_appPath + "audits");

                if (!(auditLogFiles.Length == 0))
                {
                    string authenticationTicket = string.Empty;
                    string authenticationResult = GetAuthenticationTicket(ref authenticationTicket, false).ToUpper();

                    if (authenticationResult == "SUCCESS")
                    {
                        bool allSubmitted = true;
                        foreach (string auditLogFile in auditLogFiles)
                        {
                            string auditLogContent = string.Empty;
                            using (StreamReader fileReader = File.OpenText(Convert.ToString(auditLogFile)))
                            {
                                auditLogContent = fileReader.ReadToEnd();
                            }

                            if (!string.IsNullOrEmpty(auditLogContent))
                            {
                                string logSubmissionOutcome = SubmitAuditLogEntry(auditLogContent, authenticationTicket);
                                switch (logSubmissionOutcome.ToUpper())
                                {
                                    case "SUCCESS":
                                    case "SERVER SIDE ERROR":
                                        {
                                            // SERVER SIDE ERROR deletes the entry too, so only
                                            // transport, HTTP and credential failures keep a file
                                            // queued.
                                            File.Delete(Convert.ToString(auditLogFile));
                                            break;
                                        }

                                    case "CONNECT FAILURE":
                                    case "PROTOCOL ERROR":
                                    case "WEB EXCEPTION":
                                    case "INVALID CREDENTIALS":
                                    case "GENERAL ERROR":
                                        {
                                            progressArgs.SubmissionOutcome = logSubmissionOutcome.ToUpper();
                                            allSubmitted = false;
                                            break;
                                        }
                                }

                                if (!allSubmitted)
                                {
                                    break;
                                }
                            }
                        }
                        LogStatusMessage("Submitted audit log entries.", Color.Black);
                    }
                    else
                    {
                        progressArgs.SubmissionOutcome = Convert.ToString(authenticationResult);
                    }
                }
                else
                {
                    LogStatusMessage("No audit log entries to submit.", Color.Black);
                }
            }
            bwAuditLogSubmission.ReportProgress(100, progressArgs);
        }

        /// <summary>
        /// Mirrors the report worker's handler: any of the five failure words triggers an immediate
        /// CheckApiAccess on the UI thread.
        /// </summary>
        public void bwAuditLogSubmission_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 100)
            {
                SubmissionProgressArgs progressArgs = (SubmissionProgressArgs)e.UserState;
                string submissionOutcome = progressArgs.SubmissionOutcome;

                switch (submissionOutcome)
                {
                    case "CONNECT FAILURE":
                    case "PROTOCOL ERROR":
                    case "WEB EXCEPTION":
                    case "INVALID CREDENTIALS":
                    case "GENERAL ERROR":
                        {
                            CheckApiAccess();
                            break;
                        }
                }
            }
        }

        public void bwAuditLogSubmission_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// The designer sets a 120-second interval, and a busy worker makes the tick a no-op.
        /// </summary>
        public void tmrAuditLogSubmission_Tick(object sender, System.EventArgs e)
        {
            if (!bwAuditLogSubmission.IsBusy)
            {
                bwAuditLogSubmission.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Unlike the report upload, the body is never parsed here, and SERVER SIDE ERROR means a
        /// success status other than 200, since error codes arrive as WebException. For example,
        /// 204 yields SERVER SIDE ERROR and the caller still deletes the file.
        /// </summary>
        private string SubmitAuditLogEntry(string auditJSON, string authTicket)
        {
            // deal with server-side errors differently than errors submitting to the API
            string submissionResult = "SUCCESS";
            try
            {

                byte[] requestBytes = Encoding.UTF8.GetBytes(auditJSON);
                // you have to upload the message you want to upload into a variable and this variable must be encoded in the byte[] format.

                //Create a HttpWebRequest object
                HttpWebRequest reportRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}api/audittrail/", _serviceHost));

                //HTTP protocol method
                reportRequest.Method = "POST";

                //No customr proxy
                reportRequest.Proxy = null;

                // add authen ticket variable to request
                reportRequest.Headers.Add("authorization", authTicket);
                reportRequest.Accept = "application/json";
                reportRequest.ContentType = "application/json";
                reportRequest.ContentLength = requestBytes.Length;

                // write the byte stream into request object
                System.IO.Stream requestStream = reportRequest.GetRequestStream();

                // start writing bytestream variable to request object
                requestStream.Write(requestBytes, 0, requestBytes.Length);
                // Finilize writing stream
                requestStream.Close();


                // Handling the response



                // Get the responce object with server response
                HttpWebResponse response = (HttpWebResponse)reportRequest.GetResponse();

                // Any status other than 200 that did not throw is audited with its code and
                // description.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    submissionResult = "SERVER SIDE ERROR";
                    WriteAuditEntry(string.Concat(new string[]{
                            "API returned the following status code submitting audit log entry (",
                            Convert.ToString(response.StatusCode),
                            " - ",
                            Convert.ToString(response.StatusDescription),
                            ")"
                        }));
                }

                //finalize response
                response.Close();
            }
            catch (WebException webex)
            {
                switch (webex.Status)
                {
                    case WebExceptionStatus.ConnectFailure:
                        {
                            _healthLog.ApiAccessFailureCount += 1;
                            submissionResult = "CONNECT FAILURE";
                            if (_apiIsAccessible)
                            {
                                WriteAuditEntry("Unable to reach the WelraLix API servers.  Connection failed.");
                            }

                            break;
                        }

                    case WebExceptionStatus.ProtocolError:
                        {
                            _healthLog.ErrorCount += 1;
                            submissionResult = "PROTOCOL ERROR";
                            if (webex.Response != null)
                            {
                                HttpStatusCode statusCode = ((HttpWebResponse)webex.Response).StatusCode;
                                webex.Response.Close();
                                switch (statusCode)
                                {
                                    case HttpStatusCode.Forbidden:
                                        {
                                            submissionResult = "INVALID CREDENTIALS";
                                            WriteAuditEntry("Invalid credentials provided.");
                                            break;
                                        }
                                }
                            }

                            break;
                        }

                    default:
                        {
                            _healthLog.ErrorCount += 1;
                            submissionResult = "WEB EXCEPTION";
                            WriteAuditEntry("WebException raised: " + webex.ToString());
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                submissionResult = "GENERAL ERROR";
                // Only the exception message, without the stack trace, is recorded here.
                WriteAuditEntry("Error submitting audit log : " + ex.Message);
                _healthLog.ErrorCount += 1;
            }
            return submissionResult;
        }

        /// <summary>
        /// Every audit message is shown in gray in the status list and, while under the disk limit,
        /// queued as a JSON file in audits for the audit worker. The asset id is parsed as a long
        /// from the text box, so it stays unset when the box is blank or non-numeric.
        /// </summary>
        private void WriteAuditEntry(string entryMessage)
        {
            AuditTrail auditEntry = new AuditTrail()
            {
                Message = entryMessage,
                AuditDt = System.DateTime.UtcNow,
                AuditTypeID = 3,
                PageLink = "Machine Connect",
            };
            long assetId = 0;
            if (long.TryParse(txtAssetId.Text, out assetId))
            {
                auditEntry.AssetID = assetId;
            }

            if (_writeToDisk)
            {
                // UTC ticks plus a GUID keep file names unique even for entries written in the
                // same tick from different threads.
                string fileName = "audit_" + System.DateTime.UtcNow.Ticks.ToString() + "_" + System.Guid.NewGuid().ToString("N") + ".json";
                if (!System.IO.Directory.Exists(_appPath + "audits"))
                {
                    System.IO.Directory.CreateDirectory(_appPath + "audits");
                }

                using (System.IO.StreamWriter fileWriter = System.IO.File.CreateText(_appPath + "audits" + @"\" + fileName))
                {
                    fileWriter.Write(JsonConvert.SerializeObject(auditEntry, global::Newtonsoft.Json.Formatting.Indented));
                }
            }

            // The status line is written even when the disk limit blocks the file.
            LogStatusMessage(entryMessage, Color.Gray);
        }

        public void tmrResetAndSendHealthLog_Tick(object sender, System.EventArgs e)
        {
            if (!bwResetAndSendHealthLog.IsBusy)
            {
                bwResetAndSendHealthLog.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Records the counters in an audit entry, then zeroes them in finally and starts a new
        /// window at the current time, so the counts reset even if building the message throws. The
        /// reset is written straight to healthlog.json.
        /// </summary>
        public void bwResetAndSendHealthLog_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // submit the data
            try
            {
                WriteAuditEntry(string.Format("Machine Connect statistics for asset id {0} on {1}: Api Access Failures = {2}, Error Count = {3}, Application Startup Count = {4}", My.Settings.Default.AssetId.ToString(), _healthLog.CountStartUTC.ToShortDateString(), _healthLog.ApiAccessFailureCount.ToString(), _healthLog.ErrorCount.ToString(), _healthLog.StartupCount.ToString()));
            }
            catch (Exception exc)
            {
                WriteAuditEntry("An exception was raised attempting to reset and send the health log to the audit service: " + exc.ToString());
            }
            finally
            {
                // reset the data
                _healthLog.ApiAccessFailureCount = 0;
                _healthLog.ErrorCount = 0;
                _healthLog.StartupCount = 0;
                _healthLog.CountStartUTC = System.DateTime.UtcNow;
                PersistHealthLog();
            }
        }

        /// <summary>
        /// Re-aims the timer at one second past the next local midnight. A run at 00:00:00.2 gives
        /// 24 h + 1 s − 0.2 s, about 86,400,800 ms.
        /// </summary>
        public void bwResetAndSendHealthLog_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // reset our timer interval; allow 1 second for the next day tick to occur
            tmrResetAndSendHealthLog.Interval = LegacyTypeConverter.ToInt32((System.DateTime.Today.AddDays(1).AddSeconds(1) - System.DateTime.Now).TotalMilliseconds);
        }

        /// <summary>
        /// Sums file lengths recursively and logs one line per directory, so every folder under the
        /// application path adds an entry to the status list on each check. An access error on any
        /// subfolder throws out to the caller.
        /// </summary>
        public long DirSize(System.IO.DirectoryInfo d)
        {
            long total = 0;
            foreach (var item in d.GetFiles())
            {
                total += item.Length;
            }

            foreach (var item in d.GetDirectories())
            {
                total += DirSize(item);
            }

            LogStatusMessage(string.Format("size: {0} : {1}", d.Name, total), Color.Green);
            return total;
        }
        /// <summary>
        /// Stops itself while measuring and restarts at the end with a 30-second interval, so each
        /// wait counts from when the scan finished. The first tick comes after the timer's default
        /// interval, since the designer sets none.
        /// </summary>
        public void tmrCalculateDiskUsage_Tick(object sender, System.EventArgs e)
        {
            tmrCalculateDiskUsage.Stop();
            tmrCalculateDiskUsage.Interval = 30000;
            // Bytes are divided by 1,000,000 and rounded to two places. For example, 523,456,789
            // bytes gives 523.46 MB, which is 500 or more, so writing stops.
            Double diskUsage = Math.Round(Convert.ToDouble(DirSize(new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory)) / 1000000.0), 2);
            string diskUsageStatus = String.Format("Disk Usage: {0} MB", diskUsage.ToString());
            LogStatusMessage(diskUsageStatus, Color.Green);
            lblDiskUsage.Text = diskUsageStatus;

            if (diskUsage >= 500)
            {
                _writeToDisk = false;
            }
            else
            {
                _writeToDisk = true;
            }

            // Above the limit, capture pauses, and audit and workflow-list writes are skipped.
            // Files already queued keep uploading, which can bring usage back under 500 MB and
            // re-enable capture on a later tick.
            tmrWorkflowCapture.Enabled = _writeToDisk;
            tmrCalculateDiskUsage.Start();
        }

        public void tmrCheckApiAccess_Tick(object sender, System.EventArgs e)
        {
            CheckApiAccess();
        }

        /// <summary>
        /// Polls reachability and adjusts the timers. Each unreachable result stops the upload and
        /// health timers while capture keeps running. A change from unreachable to reachable is
        /// audited, restarts those timers and re-aims the health timer at midnight. The tray icon
        /// switches between two icon files in the startup folder, and the next poll comes after 60
        /// s when reachable and 5 s when not.
        /// </summary>
        public void CheckApiAccess()
        {
            // Stopped here and restarted at the end with the new interval, so the next poll counts
            // from when this one finished.
            tmrCheckApiAccess.Stop();
            bool accessIsInPlace = _apiIsAccessible;
            _apiIsAccessible = CheckServiceStatus();
            if (accessIsInPlace == false && _apiIsAccessible == true)
            {
                WriteAuditEntry("Able to reach the WelraLix API servers.  Connection succeeded.");
            }

            string serviceStatusOutputString = "API is " + (_apiIsAccessible ? "accessible" : "not accessible.  No data can be transferred to or from the WelraLix API servers at this time.");
            // Logged in red here and again in black below, so an unreachable result adds two
            // lines.
            if (_apiIsAccessible == false)
            {
                LogStatusMessage(serviceStatusOutputString, Color.Red);
                tmrWorkflowReportSubmission.Stop();
                tmrAuditLogSubmission.Stop();
                tmrResetAndSendHealthLog.Stop();
            }
            LogStatusMessage(serviceStatusOutputString, Color.Black);

            // Both conditions together catch only the transition from unreachable to reachable.
            if (accessIsInPlace == false && _apiIsAccessible == true)
            {
                LogStatusMessage("Running...", Color.Black);
                tmrWorkflowReportSubmission.Start();
                tmrAuditLogSubmission.Start();
                tmrResetAndSendHealthLog.Interval = LegacyTypeConverter.ToInt32((System.DateTime.Today.AddDays(1) - System.DateTime.Now).TotalMilliseconds);
                tmrResetAndSendHealthLog.Start();
            }

            System.Drawing.Icon previousIcon = NotifyIcon1.Icon;
            // Both icon files must exist in the startup folder, because the Icon constructor
            // throws for a missing file. The previous icon is disposed once it has been replaced.
            NotifyIcon1.Icon = new System.Drawing.Icon(Application.StartupPath + (_apiIsAccessible ? @"\uc.ico" : @"\uc_no_conn.ico"));
            previousIcon?.Dispose();
            tmrCheckApiAccess.Interval = LegacyTypeConverter.ToInt32(_apiIsAccessible ? 60000 : 5000);
            tmrCheckApiAccess.Start();
        }
        /// <summary>
        /// Reads the tag named in txtKey from a newly created source and shows the result. It also
        /// replaces _downstreamSystem, so the report worker's next upload notice goes to this
        /// source.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                _downstreamSystem = new WelraLix.MachineConnect.BUS.GEProficyiFIXSystem();
                string value = _downstreamSystem.GetRealTimeDataPoint(txtKey.Text);
                if (value != null)
                {
                    LogStatusMessage("Result = " + value.ToString(), Color.Black);
                }
                else
                {
                    LogStatusMessage("Result = null", Color.Red);
                }
            }
            catch (Exception ex)
            {
                LogStatusMessage(ex.ToString(), Color.Red);
            }
        }

        /// <summary>
        /// Runs CaptureWorkflow synchronously on the UI thread with the override flag set, which
        /// ignores due dates and readiness and does not advance due dates. The form does not
        /// respond until the pass returns. The IsBusy check only stops it from running alongside a
        /// timer-started capture that is already in progress.
        /// </summary>
        private void btnForceCapture_Click(object sender, EventArgs e)
        {
            _overrideCaptureRules = true;
            if (!bwWorkflowCapture.IsBusy)
            {
                CaptureWorkflow();
            }
            _overrideCaptureRules = false;
        }
    }
}
