/*
 * Checks IniFile reads and writes for strings, ints, doubles, bools and dates. It also covers the
 * default for absent or unparsable values, saving a default on first read, and deleting a key or a
 * whole section by writing null.
 */
using System;
using System.IO;
using Xunit;

namespace MineRia.Tests
{
    public class IniFileTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with its own file path
        /// that does not exist yet.
        /// </summary>
        readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");

        [Fact]
        public void ValuesOfEachTypeRoundTrip()
        {
            IniFile ini = new IniFile(path);
            DateTime when = new DateTime(2024, 3, 7, 13, 45, 10);
            ini.WriteValue("Main", "Name", "Some text");
            ini.WriteValue("Main", "Count", 42);
            ini.WriteValue("Main", "Ratio", 1.5);
            ini.WriteValue("Main", "Enabled", true);
            ini.WriteValue("Main", "When", when);
            // Writing Count a second time overwrites 42, and a read returns the last value
            // written.
            ini.WriteValue("Main", "Count", 43);

            Assert.Equal("Some text", ini.ReadValue("Main", "Name", "x"));
            // Section and key names match regardless of case.
            Assert.Equal(43, ini.ReadValue("main", "COUNT", 0));
            Assert.Equal(1.5, ini.ReadValue("Main", "Ratio", 0.0));
            Assert.True(ini.ReadValue("Main", "Enabled", false));
            Assert.Equal(when, ini.ReadValue("Main", "When", DateTime.MinValue));
        }

        [Fact]
        public void AbsentKeysGiveTheDefaultAndUnparsableValuesZero()
        {
            IniFile ini = new IniFile(path);
            DateTime dt = new DateTime(2020, 1, 2);
            Assert.Equal("d", ini.ReadValue("Main", "Name", "d"));
            ini.WriteValue("Main", "Bad", "not a value");
            Assert.Equal(5, ini.ReadValue("Main", "Missing", 5));
            // A key that exists only in another section does not count, so the default comes back.
            Assert.Equal(2.5, ini.ReadValue("Other", "Bad", 2.5));
            Assert.True(ini.ReadValue("Main", "Missing", true));
            Assert.Equal(dt, ini.ReadValue("Main", "Missing", dt));

            // A value that is present but cannot be parsed gives zero, false or DateTime.MinValue
            // instead of the default. The default covers only missing keys.
            Assert.Equal(0, ini.ReadValue("Main", "Bad", 5));
            Assert.Equal(0.0, ini.ReadValue("Main", "Bad", 2.5));
            Assert.False(ini.ReadValue("Main", "Bad", true));
            Assert.Equal(DateTime.MinValue, ini.ReadValue("Main", "Bad", dt));
        }

        [Fact]
        public void ReadValueSaveIfMissingSavesTheDefault()
        {
            IniFile ini = new IniFile(path);
            // The default is returned and also written. The file then holds Count=7, and a later
            // call with 9 as the default still returns 7.
            Assert.Equal(7, ini.ReadValueSaveIfMissing("Main", "Count", 7));
            Assert.Equal("text", ini.ReadValueSaveIfMissing("Main", "Name", "text"));
            Assert.Contains("Count=7", File.ReadAllText(path));
            Assert.Equal(7, ini.ReadValueSaveIfMissing("Main", "Count", 9));
            Assert.Equal("text", ini.ReadValue("Main", "Name", "other"));
        }

        [Fact]
        public void SectionsStayApartAndNullDeletes()
        {
            IniFile ini = new IniFile(path);
            ini.WriteValue("One", "Key", "1");
            ini.WriteValue("Two", "Key", "2");
            ini.WriteValue("One", "Other", "x");
            Assert.Equal("1", ini.ReadValue("One", "Key", ""));
            Assert.Equal("2", ini.ReadValue("Two", "Key", ""));

            // Writing a null string removes just that key, and other keys and sections stay.
            ini.WriteValue("One", "Key", (string)null);
            Assert.Equal("gone", ini.ReadValue("One", "Key", "gone"));
            Assert.Equal("x", ini.ReadValue("One", "Other", ""));
            Assert.Equal("2", ini.ReadValue("Two", "Key", ""));

            // A null key with a null value removes the whole section.
            ini.WriteValue("One", null, (string)null);
            Assert.Equal("gone", ini.ReadValue("One", "Other", "gone"));
            Assert.Equal("2", ini.ReadValue("Two", "Key", ""));
        }
    }
}
