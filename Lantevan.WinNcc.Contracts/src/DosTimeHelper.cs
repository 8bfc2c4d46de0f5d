using System;

namespace Lantevan.WinNcc.Contracts
{
    public class DosTimeHelper
    {
        /// <summary>
        /// Converts format of the Windows DateTime to the MS-DOS DateTime
        /// </summary>
        public static int GetDosTime(DateTime time)
        {
            // Shift the contents (a bitmask is not necessary on shift up)
            int shiftedYr = (time.Year - 1980) << 25;
            // Bit layout: 7 bits year offset from 1980, then 4 bits month, 5 day, 5 hour, 6 minute
            // and 5 for seconds/2. For example, 2021-03-15 10:30:44 packs 41, 3, 15, 10, 30, 22.
            // Odd seconds lose one: 45 s is stored as 22.
            int shiftedMnth = time.Month << 21;
            int shiftedDay = time.Day << 16;
            int shiftedHr = time.Hour << 11;
            int shiftedMin = time.Minute << 5;

            // The bit shift is what actually divides the seconds by 2
            int shiftedSec = (time.Second >> 1) & 0x1F;

            // Recreates the time by combining the bits
            return shiftedYr | shiftedMnth | shiftedDay | shiftedHr | shiftedMin | shiftedSec;
        }

        /// <summary>
        /// Converts format of the MS-DOS DateTime to the Windows DateTime
        /// </summary>
        public static DateTime GetWindowsTime(int dosTime, bool isUtcTime)
        {
            // Shift the contents and apply bitmask
            int yr = (int)(((uint)dosTime & 0xFE000000) >> 25) + 1980;
            // Each field is masked to its width before shifting. The seconds are then doubled, so
            // they always come back even.
            int mnth = (dosTime & 0x1E00000) >> 21;
            int day = (dosTime & 0x1F0000) >> 16;
            int hr = (dosTime & 0xF800) >> 11;
            int min = (dosTime & 0x7E0) >> 5;

            // The bit shift is what actually multiplies the seconds by 2
            int sec = (dosTime & 0x1F) << 1;

            DateTimeKind dateTimeKind = isUtcTime ? DateTimeKind.Utc : DateTimeKind.Local;
            // The DateTime constructor throws ArgumentOutOfRangeException for impossible fields,
            // such as month 0 or day 0 from a zero input.
            return new DateTime(yr, mnth, day, hr, min, sec, dateTimeKind);
        }
    }
}
