/*
 * Validates the DOS NCC input folder before conversion by looking for a lantevan.reg file there
 * and running it through the license parser; a missing file is accepted without error.
 */
using System;
using System.IO;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Licensing;

namespace Lantevan.WinNcc.DosNccConverter
{
    class CheckInputStep : BaseConvertingStep
    {
        private readonly string dosNccPath;
        private readonly LicenseRegFileParser licenseRegFileParser;

        public CheckInputStep(string winNccConnectionString, string dosNccPath, LicenseRegFileParser licenseRegFileParser)
            : base(winNccConnectionString, null, null)
        {
            this.dosNccPath = dosNccPath;
            this.licenseRegFileParser = licenseRegFileParser;
        }

        public override void DoWork()
        {
            string path = Path.Combine(dosNccPath, "lantevan.reg");

            // Only an existing file is checked; any parse failure is replaced by a
            // LicenseCorrupted exception, and the original exception is dropped.
            if (File.Exists(path))
            {
                try
                {
                    licenseRegFileParser.Parse(path);
                }
                catch (Exception)
                {
                    throw new Exception(Resources.LicenseCorrupted);
                }
            }
        }
    }
}
