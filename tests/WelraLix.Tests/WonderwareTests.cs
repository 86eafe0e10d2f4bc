/*
 * Tests that tag reads and writes reach values seeded for the "intouch" device, that the text
 * after "|" picks the tag type, and that without the device file no session exists.
 */
using System.Collections.Generic;
using System.IO;
using WelraLix.MachineConnect.BUS;
using Xunit;

namespace WelraLix.Tests
{
    public class WonderwareTests
    {
        [Fact]
        public void ReadsEachTypeOfTagFromInTouch()
        {
            // The padded BatchName value checks that string reads come back trimmed.
            Devices.Write("intouch", "Pump1Speed=1450", "Pump1Running=1", "TankLevel=72.5", "FlowTotal=12345.678", "BatchName=  LOT-42  ");
            var system = new WonderwareSystem();
            Assert.Equal("1450", system.GetRealTimeDataPoint("Pump1Speed|INT"));
            Assert.Equal("1", system.GetRealTimeDataPoint("Pump1Running|disc"));
            // Expected text comes from float and double ToString, so it follows the culture the
            // tests run under.
            Assert.Equal(72.5f.ToString(), system.GetRealTimeDataPoint("TankLevel|FLT"));
            Assert.Equal(12345.678d.ToString(), system.GetRealTimeDataPoint("FlowTotal|DIFF"));
            // A tag with no type suffix gives null, while an unrecognised suffix such as BOOL
            // gives an empty string.
            var values = system.GetRealTimeDataPoints(new List<string> { "BatchName|STR_20", "Pump1Speed", "Pump1Speed|BOOL" });
            Assert.Equal("LOT-42", values["BatchName|STR_20"]);
            Assert.Null(values["Pump1Speed"]);
            Assert.Equal("", values["Pump1Speed|BOOL"]);
        }

        [Fact]
        public void IntouchWritesAreReadBack()
        {
            Devices.Write("intouch", "Setpoint=10");
            var intouch = new Intouch(0, 0);
            intouch.WriteInteger("Setpoint", 25);
            intouch.WriteDIF("Ratio", 0.125);
            intouch.WriteString("Operator", "Ann");
            Assert.Equal(25, intouch.ReadInteger("Setpoint"));
            Assert.Equal(0.125, intouch.ReadDIF("Ratio"));
            Assert.Equal("Ann", intouch.ReadString("Operator", 10));
            Assert.False(intouch.ExitFlag);
        }

        [Fact]
        public void NoSessionWithoutTheRuntime()
        {
            // Removing the device file leaves Intouch without a session, so reads give defaults
            // and ExitFlag is set.
            File.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "devices", "intouch.txt"));
            var intouch = new Intouch(0, 0);
            Assert.Equal(0, intouch.ReadInteger("Setpoint"));
            Assert.Null(intouch.ReadString("Operator", 10));
            Assert.True(intouch.ExitFlag);
        }
    }
}
