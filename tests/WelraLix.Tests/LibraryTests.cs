/*
 * Unit tests for library helpers, called directly with no UI: the legacy converter's lenient
 * parsing and how it wraps failures, the exception type's text and innermost lookup, two
 * enumerable helpers, and the audit writer and folder sizing. Each test calls static or extension
 * methods and checks what they return. Only the audit tests touch the disk: one reads the shared
 * "audits" folder beside the test binary, the other builds its own temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelraLix.Core;
using WelraLix.Exceptions;
using WelraLix.Extensions;
using WelraLix.MachineConnect.BUS;
using Xunit;

namespace WelraLix.Tests
{
    public class LegacyTypeConverterTests
    {
        [Fact]
        public void ConvertsLegacyValues()
        {
            Assert.False(LegacyTypeConverter.ToBool(null));
            Assert.False(LegacyTypeConverter.ToBool("0"));
            // A negative number counts as true, so any non-zero number is expected to be true, not
            // just 1.
            Assert.True(LegacyTypeConverter.ToBool("-3"));
            Assert.True(LegacyTypeConverter.ToBool("TRUE"));
            Assert.Equal(0, LegacyTypeConverter.ToDouble(DBNull.Value));
            Assert.Null(LegacyTypeConverter.ToDbDouble(null));
            // 2.5 gives 2 while 3.5 gives 4, so halves round to the even neighbour rather than
            // being truncated or rounded away from zero.
            Assert.Equal(2, LegacyTypeConverter.ToInt32("2.5"));
            Assert.Equal(4, LegacyTypeConverter.ToInt32("3.5"));
            Assert.Equal(1, LegacyTypeConverter.ToDbInt32("true"));
            Assert.Equal((short)7, LegacyTypeConverter.ToInt16("7"));
            Assert.Null(LegacyTypeConverter.ToDbInt16(DBNull.Value));
            Assert.Equal(9L, LegacyTypeConverter.ToInt64(9));
            Assert.Null(LegacyTypeConverter.ToDbInt64(null));
            Assert.Equal(new DateTime(2020, 5, 1), LegacyTypeConverter.ToDbDateTime(new DateTime(2020, 5, 1)));
        }

        [Fact]
        public void WrapsConversionErrorsWithTheInput()
        {
            // A failed conversion is rethrown as WelraLixException, with the original
            // FormatException as the inner exception and the input recorded as the first
            // parameter.
            var ex = Assert.Throws<WelraLixException>(() => LegacyTypeConverter.ToInt32("abc"));
            Assert.IsType<FormatException>(ex.InnerException);
            Assert.Contains("parameters[0]='abc'", ex.ToString());
            Assert.Throws<WelraLixException>(() => LegacyTypeConverter.ToBool("maybe"));
            // An enum value is expected to be rejected rather than turned into its underlying
            // number.
            Assert.Throws<WelraLixException>(() => LegacyTypeConverter.ToInt16(DayOfWeek.Monday));
        }
    }

    public class WelraLixExceptionTests
    {
        /// <summary>
        /// Only a subclass can show that derived types also pass IsWelraLixException.
        /// </summary>
        private class DerivedException : WelraLixException { }

        [Fact]
        public void ToStringReportsInnermostMessageAndParameters()
        {
            // Three exceptions are chained, with two parameters, 5 and null, attached to the outer
            // one.
            var ex = new WelraLixException("outer", new Exception("middle", new InvalidOperationException("root cause")), 5, null);
            string text = ex.ToString();
            // The text opens with the innermost message, not "outer" or "middle".
            Assert.StartsWith("root cause", text);
            Assert.Contains("parameters[0]='5'", text);
            Assert.Contains("parameters[1]='null'", text);
            Assert.Equal("root cause", ex.GetInnermost().Message);
            // With no parameters passed, the text has no parameters section at all.
            Assert.DoesNotContain("parameters", new WelraLixException("plain").ToString());
        }

        [Fact]
        public void IsWelraLixExceptionHoldsOnlyForItsOwnTypes()
        {
            Assert.True(new WelraLixException().IsWelraLixException());
            Assert.True(new DerivedException().IsWelraLixException());
            Assert.False(new Exception().IsWelraLixException());
            Assert.False(new InvalidOperationException().IsWelraLixException());
        }
    }

    public class EnumerableExtensionsTests
    {
        [Fact]
        public void ForBatchSplitsIntoBatches()
        {
            // Ten items in batches of 4 give sizes 4, 4 and 2, and the last batch keeps source
            // order as 9 and 10.
            var batches = Enumerable.Range(1, 10).ForBatch(4).Select(b => b.ToList()).ToList();
            Assert.Equal(new[] { 4, 4, 2 }, batches.Select(b => b.Count));
            Assert.Equal(new[] { 9, 10 }, batches[2]);
        }

        [Fact]
        public void IsSafeAndHasItems()
        {
            // IsSafe tells null apart from empty, while HasItems needs at least one element.
            int[] none = null;
            Assert.False(none.IsSafe());
            Assert.False(none.HasItems());
            Assert.True(new int[0].IsSafe());
            Assert.False(new int[0].HasItems());
            Assert.True(new[] { 1 }.HasItems());
        }
    }

    public class AuditTests
    {
        [Fact]
        public void WriteAuditEntryWritesOneJsonFileOnlyWhenAllowed()
        {
            string audits = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "audits");
            // The shared audits folder may hold entries from other tests, so a fresh GUID picks
            // out only this test's files.
            string marker = Guid.NewGuid().ToString();
            Audit.WriteAuditEntry("skipped " + marker, 3, false);
            Audit.WriteAuditEntry("written " + marker, 42, true);

            var mine = Directory.GetFiles(audits).Select(File.ReadAllText).Where(t => t.Contains(marker)).ToList();
            // Single proves that the call passing false wrote nothing and that the allowed call
            // wrote exactly one file.
            var entry = Assert.Single(mine);
            Assert.Contains("written", entry);
            Assert.Contains("\"AssetID\": 42", entry);
            Assert.Contains("Machine Connect", entry);
        }

        [Fact]
        public void DirSizeCountsSubfolders()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
            File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "12345");
            Directory.CreateDirectory(Path.Combine(dir.FullName, "sub"));
            File.WriteAllText(Path.Combine(dir.FullName, "sub", "b.txt"), "123");
            // 5 bytes at the top plus 3 bytes in "sub" make 8, so DirSize must descend into
            // subfolders.
            Assert.Equal(8, Audit.DirSize(dir));
        }
    }
}
