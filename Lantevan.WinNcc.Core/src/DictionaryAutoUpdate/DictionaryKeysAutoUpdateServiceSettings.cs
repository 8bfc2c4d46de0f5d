/*
 * Holds auto-update settings parsed from strings: a mode and two timeouts in minutes. Each setter
 * turns text into a typed value and falls back to Off or to a default timeout instead of throwing.
 */
namespace Lantevan.WinNcc.Core.DictionaryAutoUpdate
{
    using System;

    public sealed class DictionaryKeysAutoUpdateServiceSettings
    {
        /// <summary>
        /// Bounds in minutes shared by both timeouts; 2880 minutes is 48 hours.
        /// </summary>
        private readonly int maxTimeout = 2880;

        private readonly int minTimeout = 5;

        public AutoUpdateMode AutoUpdateMode { get; private set; }

        public TimeSpan DictionaryCreationTimeout { get; private set; }

        public TimeSpan SendDictionariesTimeout { get; private set; }

        public void SetDictionaryTimeout(string value)
        {
            int defaultValue = 15;
            // Default of 15 minutes applies to empty or non-numeric text.
            this.DictionaryCreationTimeout = this.GetTimeout(value, defaultValue);
        }

        public void SetMode(string autoUpdateMode)
        {
            if (string.IsNullOrWhiteSpace(autoUpdateMode))
            {
                this.AutoUpdateMode = AutoUpdateMode.Off;
                return;
            }

            // Matching is exact and case-sensitive, so "All" or "COORDINATORS" fall to Off.
            switch (autoUpdateMode)
            {
                case "coordinators":
                    this.AutoUpdateMode = AutoUpdateMode.Coordinators;
                    break;

                case "all":
                    this.AutoUpdateMode = AutoUpdateMode.All;
                    break;

                default:
                    this.AutoUpdateMode = AutoUpdateMode.Off;
                    break;
            }
        }

        public void SetSendTimeout(string value)
        {
            int defaultValue = 30;
            // Default of 30 minutes applies to empty or non-numeric text.
            this.SendDictionariesTimeout = this.GetTimeout(value, defaultValue);
        }

        public override string ToString()
        {
            return string.Format(
                "AutoUpdateMode: {0}, DictionaryTimeout: {1}, SendTimeout: {2}",
                this.AutoUpdateMode,
                this.DictionaryCreationTimeout,
                this.SendDictionariesTimeout);
        }

        /// <summary>
        /// Empty or non-integer text gives the default; a parsed number is clamped to 5..2880
        /// minutes. Example: "3" gives 5 minutes, "10000" gives 2880, "abc" with default 15 gives
        /// 15, "60" gives 60. The default itself is not clamped.
        /// </summary>
        private TimeSpan GetTimeout(string value, int defaultValue)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return TimeSpan.FromMinutes(defaultValue);
            }

            int minutesCount;
            if (!int.TryParse(value, out minutesCount))
            {
                return TimeSpan.FromMinutes(defaultValue);
            }
            
            if (minutesCount < this.minTimeout)
            {
                return TimeSpan.FromMinutes(this.minTimeout);
            }

            if (minutesCount > this.maxTimeout)
            {
                return TimeSpan.FromMinutes(this.maxTimeout);
            }

            return TimeSpan.FromMinutes(minutesCount);
        }
    }
}
