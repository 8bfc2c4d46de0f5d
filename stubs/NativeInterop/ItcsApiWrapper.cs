// Stand-in for ItcsApiWrapper of the maker's Lantevan.WinNcc.NativeInterop assembly, a wrapper over the native ITCS
// transport library that can't be had here. It generates envelope file names the way the callers and file masks in
// the tree expect them: an 8.3 name of 8 random hex digits and the extension of control envelopes (".ctl", the mask
// the FileWatcher watches), 12 characters in all, the size of the name field of an envelope's private header.
namespace Lantevan.WinNcc.NativeInterop
{
    using System;
    using System.Security.Cryptography;

    public static class ItcsApiWrapper
    {
        /// <summary>
        /// Сформировать случайное имя файла конверта ЦУС; <paramref name="seed"/> подмешивается к случайному числу.
        /// </summary>
        public static string GenerateRandomNccEnvelopeFileName(uint seed)
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }

            return string.Format("{0:X8}.ctl", BitConverter.ToUInt32(bytes, 0) ^ seed);
        }
    }
}
