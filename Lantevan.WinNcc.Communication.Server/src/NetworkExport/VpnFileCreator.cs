using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Класс, который отвечает за формирование vpn-файла экспорта
	/// </summary>
	[NetworkExport(StringFormat = "", FileName = "", StoredProcedureName = "")] //vpn
	public class VpnFileCreator : ExportCreator
	{
		/// <summary>
		/// Идентификатор собственной сети
		/// </summary>
		private readonly int ownNetworkId;

		/// <summary>
		/// Идентификатор доверенной сети
		/// </summary>
		private readonly int trustedNetworkId;

		/// <summary>
		/// Создание генератора
		/// </summary>
		/// <param name="ownNetworkId">Идентификатор собственной сети</param>
		/// <param name="trustedNetworkId">Идентификатор доверенной сети</param>
		/// <param name="storedProcedureName">Имя хранимой процедуры</param>
		/// <param name="stringFormat">Формат строки</param>
		/// <param name="comment">Примечание</param>
		public VpnFileCreator(int ownNetworkId, int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
			: base(storedProcedureName, stringFormat, comment)
		{
			this.ownNetworkId = ownNetworkId;
			this.trustedNetworkId = trustedNetworkId;
		}

		///<summary>
		/// Создание данных файла экспорта
		///</summary>
		///<param name="fileName">Имя файла</param>
		///<returns>Сгенерированные файлы экспорта <see cref="FileContainer"/></returns>
		public override IEnumerable<FileContainer> CreateExportData(string fileName)
		{
			using (var repository = this.CreateRepository())
			{
				var ownNetwork = repository.GetById<Network>(this.ownNetworkId);
				var trustedNetwork = repository.GetById<Network>(this.trustedNetworkId);
				// Replaces the name passed in, in the form own-then-trusted, four hex digits each.
				fileName = string.Format("{0:X4}{1:X4}.vpn", ownNetwork.Number, trustedNetwork.Number);
				VpnFileInformation fileInformation = new VpnFileInformation
				                                     	{
				                                     		CreationDateTime = DateTime.UtcNow, 
															SoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(), 
															NetworkType = ownNetwork.SoftwareType,
				                                     		SourceNetworkNumber = (ushort)ownNetwork.Number, 
															TargetNetworkNumber = (ushort)trustedNetwork.Number,
				                                     		Comment = this.Comment, 
															MaximumVersion = ownNetwork.MaxVer,
				                                     		Version = Math.Min(ownNetwork.MaxVer, trustedNetwork.MaxVer)
				                                     	};

				// Uses code page 1251 directly, not ExportEncoding.
				var memoryStream = new MemoryStream(Encoding.GetEncoding(1251).GetBytes(fileInformation.Serialize()));
				var fileContainer = new FileContainer(fileName, memoryStream);
				return new[] { fileContainer };
			}
		}
	}
}
