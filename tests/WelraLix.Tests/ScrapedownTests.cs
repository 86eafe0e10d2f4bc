/*
 * Tests ScrapedownInstrument against a local scrapedown server that reads tag values from a temp
 * text file, so rewriting that file sets what the server reports. The server starts once, lazily,
 * the first time Server.Value is read. Each exchange runs through Within, so a silent server fails
 * the test after 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using WelraLix.MachineConnect.BUS;
using Xunit;

namespace WelraLix.Tests
{
    public class ScrapedownTests
    {
        private static readonly string TagsFile = Path.Combine(Path.GetTempPath(), "scrapedown-tags.txt");
        /// <summary>
        /// Lazy makes sure the server starts only once per test run, with the ready flag first set
        /// to false.
        /// </summary>
        private static readonly Lazy<bool> Server = new Lazy<bool>(() =>
        {
            File.WriteAllText(TagsFile, "machineConnectDataReadyFlag=false\n");
            new ScrapedownServer.Server(TagsFile).Start();
            return true;
        });

        /// <summary>Runs an exchange, failing instead of hanging when the server doesn't answer.</summary>
        private static T Within<T>(Func<T> exchange)
        {
            var task = Task.Run(exchange);
            Assert.True(task.Wait(TimeSpan.FromSeconds(20)), "the instrument did not answer");
            // Result is read only after a successful wait; an exception thrown by the exchange
            // comes back wrapped in an AggregateException.
            return task.Result;
        }

        [Fact]
        public void ExchangesWithTheInstrumentAsForm1CreatesIt()
        {
            Assert.True(Server.Value);
            File.WriteAllText(TagsFile, "machineConnectDataReadyFlag=false\nBladeWear=0.42\n");
            // Form1 hands on the workflow's interface parameters with the asset id added.
            var parameters = new Dictionary<string, object> { ["SCRAPER"] = "S1", ["AssetID"] = 1001L };
            var instrument = Within(() => new ScrapedownInstrument(parameters));
            // The constructor is expected to take AssetID out of the dictionary it is given.
            Assert.False(parameters.ContainsKey("AssetID"));

            Assert.Equal("0.42", Within(() => instrument.GetRealTimeDataPoint("BladeWear")));
            // An unknown tag reads as "nil" rather than failing.
            Assert.Equal("nil", Within(() => instrument.GetRealTimeDataPoint("Unknown")));
            // The batch read is expected to return null, and it is called without Within.
            Assert.Null(instrument.GetRealTimeDataPoints(new List<string> { "BladeWear" }));
            Assert.False(Within(() => instrument.CheckDataReady(true)));
            File.WriteAllText(TagsFile, "machineConnectDataReadyFlag=true\n");
            // After the file is rewritten, the server reports the flag as true.
            Assert.True(Within(() => instrument.CheckDataReady(false)));
            Assert.True(Within(() => { instrument.SuccessfulUpload(); return true; }));
            Assert.True(Within(() => { instrument.DataTransferComplete(); return true; }));
        }
    }
}
