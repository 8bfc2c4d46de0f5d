namespace Lantevan.WinNcc.Tests.Edm
{
    using System;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Xunit;

    public class LicenseExpirationValidatorTests
    {
        /// <summary>
        /// Now is 15:00 on 10 March 2024, and each expiration is midnight that day plus daysLeft.
        /// Zero days left is therefore already past, yet it only warns.
        /// </summary>
        private sealed class FixedTime : ITimeServer
        {
            public DateTime Now => new DateTime(2024, 3, 10, 15, 0, 0);
        }

        [Theory]
        [InlineData(-1, "Срок действия лицензии истек. Обновите лицензию")]
        [InlineData(0, "Срок действия лицензии истекает через 0 дн.")]
        [InlineData(7, "Срок действия лицензии истекает через 7 дн.")]
        [InlineData(8, "")]
        [InlineData(null, "")]
        public void WarnsOfExpiredAndSoonExpiringLicence(int? daysLeft, string message)
        {
            var validator = new LicenseExpirationValidator(new FixedTime());
            DateTime? expiration = daysLeft.HasValue ? new DateTime(2024, 3, 10).AddDays(daysLeft.Value) : (DateTime?)null;

            Assert.Equal(message, validator.CheckLicenseExpiration(expiration));
            // With daysLeft null, daysLeft < 0 is false, so a missing date does not count as
            // expired.
            Assert.Equal(daysLeft < 0, validator.IsLicenseExpired(expiration));
        }
    }
}
