using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

namespace GaltaLia.ChoBase.Tests
{
    // One class: both parts keep one static connection, and tests of one class never run at the same time.
    public class ChoBaseTests
    {
        // The database file outlives a run, so every key starts with a prefix of its own.
        private readonly string prefix = "test" + Guid.NewGuid().ToString("N");

        public class Point
        {
            public int X { get; set; }
            public int Y { get; set; }
        }

        // Closes the cached connection, so that the next call opens it afresh.
        private static void DropConnection()
        {
            var field = typeof(ChoBase).Assembly.GetType("GaltaLia.ChoBase.Core.KvsAccesser")
                .GetField("_connection", BindingFlags.NonPublic | BindingFlags.Static);
            (field.GetValue(null) as IDisposable)?.Dispose();
            field.SetValue(null, null);
        }

        [Fact]
        public void SetSJoinsSuffixesReplacesAndGetSThrowsOnMissingKey()
        {
            ChoBase.SetS(prefix + ".user", "alice", 1, "name");
            Assert.Equal("alice", ChoBase.GetS(prefix + ".user.1.name"));
            ChoBase.SetS(prefix + ".user", "bob", 1, "name");
            Assert.Equal("bob", ChoBase.GetS(prefix + ".user", 1, "name"));
            Assert.Throws<KeyNotFoundException>(() => ChoBase.GetS(prefix + ".user", 2, "name"));
        }

#if NETFRAMEWORK
        [Fact]
        public void SetIAndGetIRoundTripAndGetIRejectsText()
        {
            ChoBase.SetI(prefix + ".count", -42, "a");
            Assert.Equal(-42, ChoBase.GetI(prefix + ".count", "a"));
            ChoBase.SetS(prefix + ".count", "many", "b");
            Assert.Throws<FormatException>(() => ChoBase.GetI(prefix + ".count", "b"));
        }
#endif

        [Fact]
        public void SetJAndGetJRoundTrip()
        {
            ChoBase.SetJ(prefix + ".point", new Point { X = 3, Y = 4 });
            var point = ChoBase.GetJ<Point>(prefix + ".point");
            Assert.Equal(3, point.X);
            Assert.Equal(4, point.Y);
        }

        [Fact]
        public void ScanByKeyOrdersByKeyBothWaysAndFindsNothingElse()
        {
            ChoBase.SetS(prefix + ".b", "2");
            ChoBase.SetS(prefix + ".a", "1");
            ChoBase.SetS(prefix + ".c", "3");
            Assert.Equal(new[] { "1", "2", "3" }, ChoBase.ScanByKey(prefix, SortDirections.Asc));
            Assert.Equal(new[] { "3", "2", "1" }, ChoBase.ScanByKey(prefix, SortDirections.Desc));
            Assert.Empty(ChoBase.ScanByKey(prefix + ".z", SortDirections.Asc));
            // Underscore is a plain character in a prefix, and letter case counts.
            ChoBase.SetS(prefix + ".d_", "4");
            ChoBase.SetS(prefix + ".dx", "5");
            ChoBase.SetS(prefix.ToUpperInvariant() + ".d_", "6");
            Assert.Equal(new[] { "4" }, ChoBase.ScanByKey(prefix + ".d_", SortDirections.Asc));
        }

        [Fact]
        public void RemoveCountsWhatWentAndContainsKeyFollows()
        {
            ChoBase.SetS(prefix + ".user", "alice", 1, "name");
            Assert.True(ChoBase.ContainsKey(prefix + ".user", 1, "name"));
            Assert.Equal(1, ChoBase.Remove(prefix + ".user", 1, "name"));
            Assert.False(ChoBase.ContainsKey(prefix + ".user", 1, "name"));
            Assert.Equal(0, ChoBase.Remove(prefix + ".user", 1, "name"));
        }

        [Fact]
        public void RemoveByKeysAsFirstCallKeepsItsDeletes()
        {
            ChoBase.SetS(prefix + ".user", "alice", 1, "name");
            ChoBase.SetS(prefix + ".user", "bob", 2, "name");
            ChoBase.SetS(prefix + ".user", "carol", 3, "name");
            DropConnection();
            Assert.Equal(2, ChoBase.RemoveByKeys(prefix + ".user.1.name", prefix + ".user.2.name", prefix + ".none"));
            Assert.Equal(new[] { "carol" }, ChoBase.ScanByKey(prefix + ".user", SortDirections.Asc));
            DropConnection();
            Assert.Equal(new[] { "carol" }, ChoBase.ScanByKey(prefix + ".user", SortDirections.Asc));
        }

        [Fact]
        public void FirstUseCreatesTheDatabaseFileAndTable()
        {
            var path = Path.GetFullPath((string)typeof(ChoBase).Assembly.GetType("GaltaLia.ChoBase.Core.ConnectionUtil")
                .GetMethod("GetDbPath", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            var kept = path + "." + prefix;
            DropConnection();
            if (File.Exists(path))
                File.Move(path, kept);
            try
            {
                ChoBase.SetS(prefix, "first");
                Assert.True(File.Exists(path));
                Assert.Equal("first", ChoBase.GetS(prefix));
            }
            finally
            {
                DropConnection();
                File.Delete(path);
                if (File.Exists(kept))
                    File.Move(kept, path);
            }
        }
    }
}
