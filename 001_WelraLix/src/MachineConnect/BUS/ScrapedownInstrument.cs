/*
 * Exchanges line-based text messages with a local named-pipe server to configure an instrument,
 * read values and report progress. Each call opens a fresh pair of client pipes, one for sending
 * and one for receiving, and connects both. It then writes its request, disposes the writer and
 * reads a single reply line. The constructor sends the configuration block; value reads and the
 * ready check use keyPipe and dataPipe, while SuccessfulUpload uses the MCStatus pair. Connect
 * waits with no timeout, so each call blocks until the server accepts both pipes.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;

namespace WelraLix.MachineConnect.BUS
{
    public class ScrapedownInstrument : IDownstreamSystem
    {
        private const string pipeTarget = "localhost";
        /// <summary>
        /// Requests go out on keyPipe and replies come back on dataPipe, so the server must serve
        /// both names.
        /// </summary>
        private const string pollDataPipeName = "keyPipe";
        private const string recvDataPipeName = "dataPipe";
        /// <summary>
        /// A second pipe pair, used only for the message sent by SuccessfulUpload.
        /// </summary>
        private const string pollMCStatusPipeName = "MCStatusKeyPipe";
        private const string recvMCStatusPipeName = "MCStatusDataPipe";

        //COMMAND:
        private const string configCommand = "CONFIG";
        private const string assetIDCommand = "AssetID";
        private const string completeCommand = "COMPLETE";
        /// <summary>
        /// The next three strings are sent as whole request lines in place of a data key.
        /// </summary>
        private const string dataReadyFlag = "machineConnectDataReadyFlag";
        private const string dataUploadedToMCFlag = "machineConnectDataUploadedToMachineConnectFlag";
        private const string dataUploadedToMSFlag = "machineConnectDataUploadedToFenriZoFlag";
        private const string nullValue = "nil";

        public ScrapedownInstrument(Dictionary<string, object> configurationParameters)
        {
            // Connects the sending pipe first and then the receiving one, and each Connect blocks
            // until it is accepted.
            NamedPipeClientStream pollDataPipeStream = new NamedPipeClientStream(pipeTarget, pollDataPipeName,
                PipeDirection.Out, PipeOptions.None);
            NamedPipeClientStream recvDataPipeStream = new NamedPipeClientStream(pipeTarget, recvDataPipeName,
                PipeDirection.In, PipeOptions.None);
            pollDataPipeStream.Connect();
            recvDataPipeStream.Connect();
            // Disposing the writer flushes the buffered lines and closes keyPipe, so the whole
            // block is sent before the reply is awaited.
            using (StreamWriter recvDataPipeWriter = new StreamWriter(pollDataPipeStream))
            {
                //write to server
                recvDataPipeWriter.WriteLine(configCommand);

                // Sends the AssetID value right after CONFIG and then removes it from the caller's
                // dictionary so the loop below does not repeat it; a missing AssetID throws
                // KeyNotFoundException.
                recvDataPipeWriter.WriteLine(configurationParameters[assetIDCommand]);
                configurationParameters.Remove(assetIDCommand);

                // Each remaining entry is sent as two lines, the key and then the value's text, so
                // an entry Rate with value 5 sends Rate and 5; COMPLETE ends the block.
                foreach (KeyValuePair<string, object> kvp in configurationParameters)
                {
                    recvDataPipeWriter.WriteLine(kvp.Key);
                    recvDataPipeWriter.WriteLine(kvp.Value);
                }
                recvDataPipeWriter.WriteLine(completeCommand);
            }

            // The reply line is read and discarded, and it holds the constructor until the server
            // answers.
            using (StreamReader pollDataPipeReader = new StreamReader(recvDataPipeStream))
            {
                //receive conformation from server
                pollDataPipeReader.ReadLine();
            }
        }

        public string GetRealTimeDataPoint(string key)
        {
            string response = "";

            response = nullValue;

            //Parse the payload
            NamedPipeClientStream pollDataPipeStream = new NamedPipeClientStream(pipeTarget, pollDataPipeName,
                PipeDirection.Out, PipeOptions.None);
            NamedPipeClientStream recvDataPipeStream = new NamedPipeClientStream(pipeTarget, recvDataPipeName,
                PipeDirection.In, PipeOptions.None);
            pollDataPipeStream.Connect();
            recvDataPipeStream.Connect();
            using (StreamWriter pollDataPipeWriter = new StreamWriter(pollDataPipeStream))
            {
                //write to server
                pollDataPipeWriter.WriteLine(key);
            }

            // ReadLine returns the reply without its line ending, or null if the server closes
            // dataPipe before sending a line.
            using (StreamReader recvDataPipeReader = new StreamReader(recvDataPipeStream))
            {
                //receive conformation from server
                response = recvDataPipeReader.ReadLine();
            }

            return response;
        }

        public Dictionary<string, string> GetRealTimeDataPoints(List<string> key)
        {
            return null;
        }

        /// <summary>
        /// Sends the dataReadyFlag key as the request and turns the single reply line into a bool
        /// through LegacyTypeConverter.ToBool.
        /// </summary>
        public bool CheckDataReady(bool flag)
        {
            string key = "";

            key = dataReadyFlag;

            string response = "";

            response = nullValue;

            //Parse the payload
            NamedPipeClientStream pollDataPipeStream = new NamedPipeClientStream(pipeTarget, pollDataPipeName,
                PipeDirection.Out, PipeOptions.None);
            NamedPipeClientStream recvDataPipeStream = new NamedPipeClientStream(pipeTarget, recvDataPipeName,
                PipeDirection.In, PipeOptions.None);
            pollDataPipeStream.Connect();
            recvDataPipeStream.Connect();
            using (StreamWriter pollDataPipeWriter = new StreamWriter(pollDataPipeStream))
            {
                //write to server
                pollDataPipeWriter.WriteLine(key);
            }

            using (StreamReader recvDataPipeReader = new StreamReader(recvDataPipeStream))
            {
                //receive conformation from server
                response = recvDataPipeReader.ReadLine();
            }

            return Core.LegacyTypeConverter.ToBool(response);
        }

        public void DataTransferComplete()
        {
            string key = "";

            key = dataUploadedToMCFlag;

            // Here recvDataPipeStream writes to keyPipe and pollDataPipeStream reads from
            // dataPipe, so the exchange runs the same way as in the other methods.
            NamedPipeClientStream recvDataPipeStream = new NamedPipeClientStream(pipeTarget, pollDataPipeName,
                PipeDirection.Out, PipeOptions.None);
            NamedPipeClientStream pollDataPipeStream = new NamedPipeClientStream(pipeTarget, recvDataPipeName,
                PipeDirection.In, PipeOptions.None);
            recvDataPipeStream.Connect();
            pollDataPipeStream.Connect();
            using (StreamWriter recvDataPipeWriter = new StreamWriter(recvDataPipeStream))
            {
                //write to server
                recvDataPipeWriter.WriteLine(key);
            }

            using (StreamReader pollDataPipeReader = new StreamReader(pollDataPipeStream))
            {
                //receive conformation from server
                pollDataPipeReader.ReadLine();
            }
        }

        public void SuccessfulUpload()
        {
            string key = "";

            key = dataUploadedToMSFlag;

            // Sends dataUploadedToMSFlag over the MCStatus pipes instead of keyPipe and discards
            // the one reply line.
            NamedPipeClientStream pollDataPipeStream = new NamedPipeClientStream(pipeTarget, pollMCStatusPipeName,
                PipeDirection.Out, PipeOptions.None);
            NamedPipeClientStream recvDataPipeStream = new NamedPipeClientStream(pipeTarget, recvMCStatusPipeName,
                PipeDirection.In, PipeOptions.None);
            pollDataPipeStream.Connect();
            recvDataPipeStream.Connect();
            using (StreamWriter pollDataPipeWriter = new StreamWriter(pollDataPipeStream))
            {
                //write to server
                pollDataPipeWriter.WriteLine(key);
            }

            using (StreamReader recvDataPipeReader = new StreamReader(recvDataPipeStream))
            {
                //receive conformation from server
                recvDataPipeReader.ReadLine();
            }
        }
    }
}
