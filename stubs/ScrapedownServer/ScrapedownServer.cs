// Stand-in for the scrapedown instrument's local server, which talks to Machine Connect over named pipes.
// Requests come in on keyPipe and MCStatusKeyPipe, one line each answered on dataPipe and MCStatusDataPipe,
// a fresh connection for every exchange. Key values come from a tag=value file, read anew for each key.
// Usage: mono ScrapedownServer.exe <tags-file>   (serves until stopped)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

namespace ScrapedownServer
{
    public class Server
    {
        private readonly string _tagsFile;

        public Server(string tagsFile)
        {
            _tagsFile = tagsFile;
        }

        public static void Main(string[] args)
        {
            new Server(args[0]).Start().Join();
        }

        /// <summary>Serves both pipe pairs on background threads; the returned thread serves the data pipes.</summary>
        public Thread Start()
        {
            var status = new Thread(() => Serve("MCStatusKeyPipe", "MCStatusDataPipe")) { IsBackground = true };
            var data = new Thread(() => Serve("keyPipe", "dataPipe")) { IsBackground = true };
            status.Start();
            data.Start();
            return data;
        }

        private void Serve(string requestPipe, string replyPipe)
        {
            while (true)
            {
                using (var request = new NamedPipeServerStream(requestPipe, PipeDirection.In))
                using (var reply = new NamedPipeServerStream(replyPipe, PipeDirection.Out))
                {
                    request.WaitForConnection();
                    reply.WaitForConnection();
                    var lines = new List<string>();
                    using (var reader = new StreamReader(request))
                    {
                        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                            lines.Add(line);
                    }

                    string answer = Answer(lines);
                    Console.WriteLine(requestPipe + ": " + string.Join(" | ", lines) + " -> " + answer);
                    using (var writer = new StreamWriter(reply))
                    {
                        writer.WriteLine(answer);
                    }
                }
            }
        }

        /// <summary>CONFIG (asset id, key/value lines, COMPLETE) is acknowledged; a key gets its value or nil.</summary>
        public string Answer(List<string> lines)
        {
            string first = lines.FirstOrDefault() ?? string.Empty;
            if (first == "CONFIG")
                return lines.LastOrDefault() == "COMPLETE" && lines.Count >= 3 ? "OK" : "ERROR";
            if (first.StartsWith("machineConnectDataUploaded"))
                return "OK";

            foreach (string line in File.ReadAllLines(_tagsFile).Where(l => l.Contains("=")))
            {
                int eq = line.IndexOf('=');
                if (line.Substring(0, eq).Trim() == first)
                    return line.Substring(eq + 1).Trim();
            }

            return "nil";
        }
    }
}
