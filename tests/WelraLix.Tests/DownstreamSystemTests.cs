/*
 * Tests the Machine Connect data sources and mail helper against file-backed devices: a test first
 * writes the tag file a driver reads, then checks the values, how blank keys are handled and which
 * failures surface as exceptions. Devices.Write uses the same devices folder that DeviceFile.Read
 * looks in, so a file name must match how each driver builds its device name. The devices, audits
 * and outbox folders beside the program are shared across tests and runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using WelraLix.MachineConnect.BUS;
using Xunit;

namespace WelraLix.Tests
{
    public static class Devices
    {
        /// <summary>Writes a device stand-in's tag file devices/name.txt beside the program.</summary>
        public static void Write(string name, params string[] lines)
        {
            // This is the folder DeviceFile.PathOf builds. An existing file of the same name is
            // overwritten, so two tests using one device name would replace each other's tags.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");
            Directory.CreateDirectory(dir);
            File.WriteAllLines(Path.Combine(dir, name + ".txt"), lines);
        }
    }

    public class ChemicalLubeSensorTests
    {
        [Fact]
        public void FromCSVReadsHeaderAndRows()
        {
            string path = Path.GetTempFileName();
            // The second data row has a third field. The test expects it to be dropped, so Temp
            // holds "22".
            File.WriteAllText(path, "Timestamp,Temp\n2020-01-01 10:00,21.5\n2020-01-01 10:05,22,extra\n");
            var table = path.FromCSV();
            Assert.Equal(new[] { "Timestamp", "Temp" }, table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("22", table.Rows[1]["Temp"]);

            // A row shorter than the header is expected to throw rather than be padded.
            File.WriteAllText(path, "A,B\n1\n");
            Assert.Throws<IndexOutOfRangeException>(() => path.FromCSV());
        }

        [Fact]
        public void AwsSendRawMailSendsTheMimeMessage()
        {
            var mail = new MailMessage { Subject = "Machine Connect log", Body = "<p>hello</p>", IsBodyHtml = true };
            mail.To.Add("ops@mail.example");
            mail.CC.Add("cc@mail.example");

            // The returned id names the .eml file the SES client wrote under outbox, which is read
            // back below.
            string id = ChemicalLubeSensor.AwsSendRawMail(mail, "postmaster@mail.example");

            string eml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outbox", id + ".eml"));
            Assert.Contains("Subject: Machine Connect log", eml);
            Assert.Contains("To: ops@mail.example", eml);
            Assert.Contains("From: postmaster@mail.example", eml);
            Assert.Contains("List-Unsubscribe", eml);
        }

        [Fact]
        public void AwsSendRawMailAnswersZeroOnFailure()
        {
            // An unparsable from address is expected to give "0" instead of an exception.
            Assert.Equal("0", ChemicalLubeSensor.AwsSendRawMail(new MailMessage { Body = "x" }, "not an address"));
        }
    }

    public class DownstreamSystemTests
    {
        [Fact]
        public void TestSystemGivesWholeNumbersFrom1To99()
        {
            var system = new WelraLixTestSystem();
            var values = system.GetRealTimeDataPoints(new List<string> { "a", "b" });
            Assert.Equal(new[] { "a", "b" }, values.Keys);
            // Append adds one single-point read, so the batch and single calls are range-checked
            // together.
            Assert.All(values.Values.Append(system.GetRealTimeDataPoint("c")), v => Assert.InRange(int.Parse(v), 1, 99));
        }

        [Fact]
        public void CSVSystemNeedsItsParameters()
        {
            var system = new CSVSystem(new Dictionary<string, string> { ["FILES_PATH"] = "/tmp", ["BIG_DATA"] = "false" });
            Assert.Equal("", system.GetRealTimeDataPoint("x"));
            Assert.True(system.CheckDataReady(true));
            // Without BIG_DATA the constructor is expected to fail on the missing dictionary key.
            Assert.Throws<KeyNotFoundException>(() => new CSVSystem(new Dictionary<string, string> { ["FILES_PATH"] = "/tmp" }));
        }

        [Fact]
        public void RSViewReadsOverDdeAndDropsTrailingNul()
        {
            // The name is service_topic, as DdeClient builds it. The NUL survives DeviceFile's
            // Trim, which strips only white space, so the system itself must drop it.
            Devices.Write("RSVIEW32_Plant", "N7:0=12\0", "N7:1=34");
            var system = new RSViewSystem("RSVIEW32", "Plant");
            Assert.Equal("12", system.GetRealTimeDataPoint("N7:0"));
            Assert.Null(system.GetRealTimeDataPoint(" "));
            var values = system.GetRealTimeDataPoints(new List<string> { "N7:1", "" });
            Assert.Equal("34", values["N7:1"]);
            Assert.Null(values[""]);
            Assert.Empty(system.GetRealTimeDataPoints(null));
            // With no RSVIEW32_Missing file, DdeClient.Connect throws InvalidOperationException,
            // and the constructor is expected to let it through.
            Assert.Throws<InvalidOperationException>(() => new RSViewSystem("RSVIEW32", "Missing"));
        }

        [Fact]
        public void ControlLogixReadsEachTag()
        {
            // Named IPAddress_Port, the way EthernetIPforCLX picks its device file.
            Devices.Write("127.0.0.1_44818", "Line1.Speed=42.5", "Line1.Count=7");
            var system = new AllenBradleyControlLogix_MicroLogixEthernet("127.0.0.1", 44818);
            var values = system.GetRealTimeDataPoints(new List<string> { "Line1.Speed", "Line1.Count", "Line1.Speed" });
            // The repeated tag gives one dictionary entry, so three requested tags yield 2 values.
            Assert.Equal(2, values.Count);
            Assert.Equal("42.5", values["Line1.Speed"]);
            Assert.Equal("7", values["Line1.Count"]);
            // DeviceFile throws IOException for an unknown tag, and this driver is expected to
            // pass it on.
            Assert.Throws<IOException>(() => system.GetRealTimeDataPoint("Line1.Missing"));
        }

        [Fact]
        public void AllenBradleyLegacyReadsAndRetriesFailedReads()
        {
            Devices.Write("10-0-0-5", "N7:0=17", "F8:1=3.25");
            var system = new AllenBradleyLegacy("10-0-0-5", 0, 9);
            Assert.Equal("17", system.GetRealTimeDataPoint("N7:0"));
            Assert.Equal("3.25", system.GetRealTimeDataPoints(new List<string> { "F8:1" })["F8:1"]);

            string audits = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "audits");
            // A fresh key each run stops audit files left by earlier runs from matching the count
            // below.
            string missing = "B3:" + Guid.NewGuid().ToString("N");
            Assert.Equal(string.Empty, system.GetRealTimeDataPoint(missing));
            var attempts = Directory.GetFiles(audits).Select(File.ReadAllText).Where(t => t.Contains("key " + missing + " threw")).ToList();
            // Three audit entries for one read: the failing read is expected to be tried three
            // times before the empty result.
            Assert.Equal(3, attempts.Count);
        }

        [Fact]
        public void IFixChecksItsKey()
        {
            var system = new GEProficyiFIXSystem();
            Assert.Null(system.GetRealTimeDataPoint(" "));
            // A key with only two dot-separated parts is expected to be rejected before any COM
            // call. The three-part key below gets past that check.
            Assert.Throws<ArgumentException>(() => system.GetRealTimeDataPoint("SCADA1.WELL1_FLOW"));
            // No COM under Mono: creating the iFIX access class by its CLSID fails.
            Assert.ThrowsAny<Exception>(() => system.GetRealTimeDataPoint("SCADA1.WELL1_FLOW.F_CV"));
        }
    }
}
