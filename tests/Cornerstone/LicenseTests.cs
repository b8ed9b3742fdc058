/*
 * Checks license handling. A made-up serial key yields no licensed modules and no administration,
 * and it counts as expired. A two-group key makes SerialKeyDecrypter throw FormatException.
 * FormatTimeRemaining names the largest whole unit of time left.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;
using Xunit;

namespace Tests.Cornerstone
{
    public class LicenseTests
    {
        [Fact]
        public void MadeUpSerialKeyGrantsNothingAndHasExpired()
        {
            CornerstoneLicense license = new CornerstoneLicense();
            license.DecryptSerialKey("00000-00000-00000-00000-00000-00000-00000-00000-00000");

            Assert.Empty(license.LicensedModules);
            Assert.False(license.Administration);
            Assert.True(license.HasExpired);
            // Once expired, FormatTimeRemaining gives a fixed message instead of a duration.
            Assert.Equal("Serial key has expired!", license.FormatTimeRemaining);
        }

        [Fact]
        public void SerialKeyWithoutNineGroupsIsRefused()
        {
            Assert.Throws<FormatException>(() => new SerialKeyDecrypter("ABCDE-FGHIJ"));
        }

        [Fact]
        public void TimeRemainingShowsTheLargestWholeUnit()
        {
            CornerstoneLicense license = new CornerstoneLicense();
            // Twenty days is two whole weeks plus six days, so the text rounds down to "2 weeks".
            // The extra hour keeps the span above the boundary while the clock moves on before
            // FormatTimeRemaining reads it.
            license.LicenseExpirationDate = DateTime.Now.AddDays(20).AddHours(1);
            Assert.Equal("2 weeks", license.FormatTimeRemaining);

            license.LicenseExpirationDate = DateTime.Now.AddMonths(14).AddHours(1);
            // Fourteen months is one whole year plus two months, so years win over months.
            Assert.Equal("1 year", license.FormatTimeRemaining);
        }
    }
}
