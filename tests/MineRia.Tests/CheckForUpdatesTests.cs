/*
 * Checks the CheckForUpdates queries against one product the service knows and two names that
 * match nothing. A known product is up to date only at its served version, and it returns that
 * version and both links. An unknown name yields false and an empty string from every getter.
 */
using Xunit;

namespace MineRia.Tests
{
    /// <summary>Runs against the update-service stand-in serving products.json.</summary>
    public class CheckForUpdatesTests
    {
        [Fact]
        public void ServedProductIsFoundByItsEscapedName()
        {
            const string product = "Update Test Product";
            // 2.5.1 is the served version, so it counts as current and 2.5.0 does not.
            Assert.True(CheckForUpdates.IsUpToDate(product, "2.5.1"));
            Assert.False(CheckForUpdates.IsUpToDate(product, "2.5.0"));
            Assert.Equal("2.5.1", CheckForUpdates.GetCurrentVersion(product));
            Assert.Equal("https://updates.example/download/setup-2.5.1.exe", CheckForUpdates.GetInstallerURL(product));
            Assert.Equal("https://updates.example/notes/2.5.1.html", CheckForUpdates.GetReleaseNotesURL(product));
        }

        [Theory]
        [InlineData("No Such Product")]
        [InlineData("Renamed Product")]
        public void UnknownOrMismatchedProductGivesNothing(string product)
        {
            // Here false means no entry matched, not that the version is older.
            Assert.False(CheckForUpdates.IsUpToDate(product, "1.0.0"));
            Assert.Equal("", CheckForUpdates.GetCurrentVersion(product));
            Assert.Equal("", CheckForUpdates.GetInstallerURL(product));
            Assert.Equal("", CheckForUpdates.GetReleaseNotesURL(product));
        }
    }
}
