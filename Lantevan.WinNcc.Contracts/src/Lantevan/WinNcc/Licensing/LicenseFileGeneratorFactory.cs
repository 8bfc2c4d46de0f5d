/*
 * Maps a LicenseVersion to a new generator: Drametec1 gives a Drametec2LicenseGenerator, Reg gives
 * a RegLicenseGenerator, and any other value throws ArgumentException.
 */
using System;

using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Licensing
{
	public class LicenseFileGeneratorFactory
	{
		public ILicenseGenerator GetLicenseFileGenerator(LicenseVersion version)
		{
			switch (version)
			{
				case LicenseVersion.Drametec1:
					return new Drametec2LicenseGenerator();
				case LicenseVersion.Reg:
					return new RegLicenseGenerator();
				default:
					throw new ArgumentException("Неизвестное значение версии лицензии : " + version);
			}
		}
	}
}
