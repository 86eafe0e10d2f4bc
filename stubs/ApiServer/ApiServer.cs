// Stand-in for the WelraLix API and the sensor hub that Machine Connect talks to: one small HTTP server
// on a loopback address. It works from its data folder: users.json (UserName, Password, ApiKey, LegacyId)
// and workflows.json (the machine-connected workflows, each with its AssetId), read anew for each request;
// what it is sent is stored in the folder's received/ folder, one file a request.
// Usage: mono ApiServer.exe <data-folder> <prefix, e.g. http://localhost:5080/>   (serves until stopped)
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public class Server
    {
        private readonly string _dataFolder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _tickets = new ConcurrentDictionary<string, string>();
        private int _sequence;

        public Server(string dataFolder, string prefix)
        {
            _dataFolder = dataFolder;
            _listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            var server = new Server(args[0], args[1]);
            server.Start();
            Console.WriteLine("Serving " + args[1] + " from " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Handle(context.Request, context.Response);
                    }
                    catch (Exception ex)
                    {
                        Reply(context.Response, 500, ex.Message);
                    }
                });
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            JArray users = JArray.Parse(File.ReadAllText(Path.Combine(_dataFolder, "users.json")));

            if (path == "api/authentication" && request.HttpMethod == "POST")
            {
                JObject credentials = JObject.Parse(body);
                JToken user = users.FirstOrDefault(u => (string)u["UserName"] == (string)credentials["UserName"] && (string)u["Password"] == (string)credentials["Password"]);
                if (user == null)
                {
                    Reply(response, 403, "Invalid credentials.");
                    return;
                }

                string ticket = Guid.NewGuid().ToString("N");
                _tickets[ticket] = (string)user["UserName"];
                Reply(response, 200, ticket);
                return;
            }

            if (path == "sensor/acc" && request.HttpMethod == "POST")
            {
                if (!users.Any(u => (string)u["ApiKey"] == request.Headers["x-api-key"]))
                {
                    Reply(response, 403, "Unknown API key.");
                    return;
                }

                int sequence = Store("sensor", body);
                Reply(response, 200, JsonConvert.SerializeObject(new { SequenceNumber = sequence.ToString(), ShardId = "shardId-000000000000" }));
                return;
            }

            // Everything else needs a ticket this server issued.
            if (!_tickets.ContainsKey(request.Headers["authorization"] ?? string.Empty))
            {
                Reply(response, 403, "Not authenticated.");
                return;
            }

            if (path == "api/status")
            {
                Reply(response, 200, "{\"Status\":\"OK\"}");
            }
            else if (path == "api/workflow/connected")
            {
                long assetId = long.Parse(request.QueryString["assetid"] ?? "-1");
                JArray workflows = JArray.Parse(File.ReadAllText(Path.Combine(_dataFolder, "workflows.json")));
                Reply(response, 200, new JArray(workflows.Where(w => (long)w["AssetId"] == assetId)).ToString());
            }
            else if (path == "api/workflowreport" && request.HttpMethod == "POST")
            {
                JObject report;
                try
                {
                    report = JObject.Parse(body);
                }
                catch (JsonException ex)
                {
                    Reply(response, 200, JsonConvert.SerializeObject(new { Success = false, ErrorMessage = "Unreadable workflow report: " + ex.Message }));
                    return;
                }

                Reply(response, 200, JsonConvert.SerializeObject(new { WorkflowReportId = Store("workflowreport", report.ToString()), Success = true }));
            }
            else if (path == "api/audittrail" && request.HttpMethod == "POST")
            {
                Store("audittrail", body);
                Reply(response, 200, "");
            }
            else if (path == "env/acc/user/details")
            {
                JToken user = users.FirstOrDefault(u => (string)u["UserName"] == request.QueryString["un"]);
                if (user == null)
                {
                    Reply(response, 404, "Unknown user.");
                    return;
                }

                Reply(response, 200, JsonConvert.SerializeObject(new { LegacyId = user["LegacyId"], UserApiKeyDetail = new { UserApiKey = new { ApiKey = user["ApiKey"] } } }));
            }
            else
            {
                Reply(response, 404, "Not found.");
            }
        }

        /// <summary>Keeps what was sent in received/KIND_N.json and returns N.</summary>
        private int Store(string kind, string content)
        {
            string folder = Path.Combine(_dataFolder, "received");
            Directory.CreateDirectory(folder);
            int number = Interlocked.Increment(ref _sequence);
            File.WriteAllText(Path.Combine(folder, kind + "_" + number + ".json"), content);
            return number;
        }

        private static void Reply(HttpListenerResponse response, int status, string content)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(content);
            response.StatusCode = status;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
