using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Lantevan.WinNcc.Communication.Server.MonitoringServices;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;

using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Служба, рассылающая списки отозванных сертификатов (CRL), полученные от УКЦ,
	/// узлам из списка рассылки CRL.
	/// </summary>
	public class CrlMonitoringService : MonitoringService
	{
		#region Поля

		/// <summary>
		/// Содержимое разосланных CRL по именам файлов.
		/// </summary>
		private readonly Dictionary<string, byte[]> distributedCrls = new Dictionary<string, byte[]>();

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="CrlMonitoringService"/>
		/// </summary>
		/// <param name="connectionString">Строка подключения к основной БД (CRL читаются через хранилище сущностей этой БД)</param>
		/// <param name="pollPeriod">Период опроса</param>
		/// <param name="terminationTimeout">Тайм-аут завершения</param>
		public CrlMonitoringService(string connectionString, int pollPeriod, int terminationTimeout)
			: base(pollPeriod, terminationTimeout)
		{
		}

		#endregion

		#region Методы

		/// <summary>
		/// Получить данные об обновлении CRL: файлы, которые еще не рассылались или изменились.
		/// </summary>
		/// <param name="crlFiles">Файлы CRL из БД.</param>
		/// <returns>Данные об обновлении CRL.</returns>
		public CrlUpdateData GetCrlUpdateData(IEnumerable<KcaCertificateFile> crlFiles)
		{
			var containers = crlFiles
				.Where(file => file.Content != null)
				.Where(file => !distributedCrls.ContainsKey(file.FileName) || !distributedCrls[file.FileName].SequenceEqual(file.Content))
				.Select(file => new FileContainer(file.FileName, new MemoryStream(file.Content)))
				.ToList();

			return new CrlUpdateData(DateTime.Now, containers);
		}

		protected override void OnMonitoring()
		{
			List<KcaCertificateFile> crlFiles;
			using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				crlFiles = repository.Query<KcaCertificateFile>().ToList()
					.Where(file => file.FileType == CertificateFileType.Crl)
					.ToList();
			}

			var updateData = GetCrlUpdateData(crlFiles);
			if (!updateData.NeedUpdate)
				return;

			using (var envelopeWrapper = ServiceLocator.Current.Resolve<IEnvelopeWrapper>())
			{
				envelopeWrapper.CreateCrlEnvelope(updateData.FileContainers);
			}

			foreach (var file in crlFiles.Where(file => file.Content != null))
			{
				distributedCrls[file.FileName] = file.Content;
			}

			WinNccLogger.WriteInformation(
				string.Format("Разосланы CRL: {0} (обновление {1})", string.Join(", ", updateData.FileContainers.Select(x => x.Name)), updateData.MaxUpdateTime),
				WinNccCategory.KcaInteraction);
		}

		#endregion
	}
}
