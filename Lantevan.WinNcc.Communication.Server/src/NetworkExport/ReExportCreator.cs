using System.Collections.Generic;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Licensing;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Генератор для формирования повторного экспорта опорной/подчиненной сети
	/// </summary>
	[NetworkExport(StringFormat = "", FileName = "Lantevan.re", StoredProcedureName = "", OnlyForDependentNetwork = true)]
	public class ReExportCreator : ExportCreator
	{
		/// <summary>
		/// Идентификатор  доверенной сети
		/// </summary>
		private readonly int trustedNetworkId;

		public ReExportCreator(int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
			: base(storedProcedureName, stringFormat, comment)
		{
			this.trustedNetworkId = trustedNetworkId;
		}

		///<summary>
		/// Создание данных файла экспорта
		///</summary>
		///<param name="fileName">Имя файла</param>
		///<returns>Сгенерированные файлы экспорта <see cref="FileContainer"/></returns>
		///<exception cref="BusinessRuleException">Нельзя сформировать сеть с экспортами, если на нее распределена лицензия</exception>
		public override IEnumerable<FileContainer> CreateExportData(string fileName)
		{
			MemoryStream mem = new MemoryStream();
			// The licence is checked before the stream is written, so a BusinessRuleException
			// leaves no partial file.
			LicenseInfo licenseInfo = GetNetworkLicense(trustedNetworkId);
			if (licenseInfo.IsLicenseNotDistributed())
				throw new BusinessRuleException(Resources.ItIsImpossibleToFormNetworkWithExportsToRetainedLicense);
			LicenseFileGeneratorFactory licenseGenFactory = new LicenseFileGeneratorFactory();
			// Overwrites the owner name on the loaded licence so the generated file carries the
			// trusted network name.
			licenseInfo.NetworkInformation.LicenseOwnerName = GetTrustedNetworkName(trustedNetworkId);
			var licGen = licenseGenFactory.GetLicenseFileGenerator(licenseInfo.Version);
			licenseInfo.SetStateWatcherForRegFile();
			// The stream is returned without resetting Position, so a reader has to seek to the
			// start first.
			licGen.GenerateLantevanRe(licenseInfo, mem);
			return new List<FileContainer> { new FileContainer(fileName, mem) };
		}
	}
}
