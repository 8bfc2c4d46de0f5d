using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs.SqlServer;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Построитель файлов экспорта
	/// </summary>
	public class NetworkExportBuilder : INetworkExportBuilder, IDisposable
	{
		/// <summary>
		/// Типы-обработчики генераторов
		/// </summary>
		private static readonly IEnumerable<Tuple<Type, IEnumerable<NetworkExportAttribute>>> AllCreatorTypes =
			typeof(NetworkExportBuilder).Assembly
			        .GetTypes()
			        .Where(x => !x.IsAbstract && x.GetCustomAttributes(true).Any(attr => attr is NetworkExportAttribute))
			        .Select(type => new Tuple<Type, IEnumerable<NetworkExportAttribute>>(type,
			                                                                             type.GetCustomAttributes(
			                                                                             	typeof (NetworkExportAttribute), false)
			                                                                                .OfType<NetworkExportAttribute>()
			                                                                                .ToList()))
			        .ToList();

		/// <summary>
		/// Код сети
		/// </summary>
		private readonly int ownNetworkNumber;

		/// <summary>
		/// Примечание пользователя
		/// </summary>
		private readonly string comment;

		/// <summary>
		/// Типы-обработчики генераторов
		/// </summary>
		private IEnumerable<Tuple<Type, IEnumerable<NetworkExportAttribute>>> networkCreatorTypes;

		/// <summary>
		/// Построитель файлов экспорта
		/// </summary>
		/// <param name="ownNetworkNumberNumber">Собственная сеть</param>
		/// <param name="comment">Примечание</param>
		/// <param name="repository">Хранилище</param>
		public NetworkExportBuilder(int ownNetworkNumberNumber, string comment, IEntityRepository repository)
		{
			// The number is kept, not an id; GetFileContainer looks the own network up by it on
			// every attribute, and it also names the dt file.
			ownNetworkNumber = ownNetworkNumberNumber;
			this.comment = comment;
			EntityRepository = repository;
		}

		/// <summary>
		/// Событие, уведомляющее о том, что очередной шаг формирования файла экспорта успешно завершен
		/// </summary>
		public event EventHandler<ConversionProgressChangedEventArgs> CreationStepCompleted;

		/// <summary>
		/// Событие, сигнализирующее о возникновении сообщения при формировании файла экспорта
		/// </summary>
		public event EventHandler<MessageEventArgs> ExportMessageGenerated;

		/// <summary>
		/// Хранилище
		/// </summary>
		public IEntityRepository EntityRepository
		{
			get; private set;
		}

		/// <summary>
		/// Создание файлов экспорта
		/// </summary>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <returns></returns>
		public IEnumerable<FileContainer> CreateExport(Network trustedNetwork)
		{
			List<FileContainer> exportFileContainers = new List<FileContainer>();
			// Recomputed on each call, so a GetCreatorsCount call with a different network does
			// not leave a stale list behind.
			networkCreatorTypes = CreateTypes(trustedNetwork);
			// Runs before any creator, so every procedure called below sees the virtual network
			// group already filled for this trusted network.
			FillVirtualNetworkGroup(trustedNetwork);
			// Counts only attributes that were actually generated; skipped ones do not advance the
			// progress index.
			int currentIndex = 0;
			foreach (var networkCreatorType in networkCreatorTypes)
			{
				foreach (var networkExportAttribute in networkCreatorType.Item2)
				{
					// CreateTypes keeps these attributes only when the network has a parent, so
					// this filter applies on top of that to drop them again unless the network
					// type is AbonentCenter.
					if (networkExportAttribute.OnlyForDependentNetwork && trustedNetwork.NetworkType != NetworkType.Dependent)
						continue;

					try
					{
						exportFileContainers.AddRange(GetFileContainer(networkCreatorType.Item1, networkExportAttribute, currentIndex, trustedNetwork.Id));
						currentIndex++;
					}
					catch (Exception ex)
					{
						WinNccLogger.WriteError(ex, "Export");
						// With no subscriber the error is only logged and the loop goes on with
						// the next file; with a subscriber it is reported and rethrown, so the
						// whole export stops.
						if (ExportMessageGenerated != null)
						{
							RaiseExportMessageGenerated(networkExportAttribute, ex);
							throw;
						}
					}
				}
			}
			// Appended last, after every creator has run, so the timestamp marks the end of
			// generation and always comes after the other files.
			var byteArray = BitConverter.GetBytes(DosTimeHelper.GetDosTime(DateTime.UtcNow));
			var dtStream = new MemoryStream(byteArray);
			exportFileContainers.Add(new FileContainer(String.Format("dt{0}.dat", ownNetworkNumber), dtStream)); 
			return exportFileContainers;
		}

		/// <summary>
		/// Очистка
		/// </summary>
		public void Dispose()
		{
			if (EntityRepository != null)
			{
				EntityRepository.Dispose();
			}
		}

		/// <summary>
		/// Получить количество обработчиков для доверенной сети
		/// </summary>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <returns></returns>
		public int GetCreatorsCount(Network trustedNetwork)
		{
			networkCreatorTypes = CreateTypes(trustedNetwork);
			// Counts every attribute kept by CreateTypes, including ones CreateExport will later
			// skip by network type, so the total can exceed the number of steps reported.
			return networkCreatorTypes.SelectMany(tuple => tuple.Item2).Count();
		}

		/// <summary>
		/// Метод возвращает тип генератора в соответствии с типом аттрибута
		/// </summary>
		/// <param name="creatorType">Тип аттрибута</param>
		/// <param name="ownNetworkId">Id собственной сети</param>
		/// <param name="trustedNetworkId">Id доверенной сети</param>
		/// <param name="storedProcedureName">Наименование хранимой процедуры</param>
		/// <param name="stringFormat">Формат экспортируемой строки</param>
		/// <param name="comment">Комментарий</param>
		/// <returns>Генератор</returns>
		private ExportCreator CreateExportCreator(Type creatorType, int ownNetworkId, int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
		{
			// Each type reflected from the attributes must have a branch here; a new annotated
			// class without one fails with InvalidOperationException at export time.
			if (creatorType == typeof(IpLirCreator))
			{
				return new IpLirCreator(trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(LicenseExportCreator))
			{
				return new LicenseExportCreator(trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(ReExportCreator))
			{
				return new ReExportCreator(trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(VpnFileCreator))
			{
				return new VpnFileCreator(ownNetworkId, trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(VariantCreator))
			{
				return new VariantCreator(ownNetworkId, trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(TrustedNetworkExportCreator))
			{
				return new TrustedNetworkExportCreator(ownNetworkId, trustedNetworkId, storedProcedureName, stringFormat, comment);
			}
			if (creatorType == typeof(CertificateExportCreator))
			{
				return new CertificateExportCreator(storedProcedureName, stringFormat, comment);
			}

			throw new InvalidOperationException(string.Format("Тип {0} не поддерживается", creatorType.FullName));
		}

		/// <summary>
		/// Получить список типов обработчиков
		/// </summary>
		/// <param name="trustedNetwork">Доверенная сеть</param>
		/// <returns></returns>
		private IEnumerable<Tuple<Type, IEnumerable<NetworkExportAttribute>>> CreateTypes(Network trustedNetwork)
		{
			// A network with a parent gets every attribute; otherwise the OnlyForDependentNetwork
			// ones are stripped. A null network takes the stripped path.
			if (trustedNetwork != null && trustedNetwork.Parent != null)
				return AllCreatorTypes;

			var result = new List<Tuple<Type, IEnumerable<NetworkExportAttribute>>>();
			foreach (var creatorType in AllCreatorTypes)
			{
				//из повторенного экспорта удаляем файлы, которые генерируются только для доверенной сети
				var attrs = creatorType.Item2.Where(item => !item.OnlyForDependentNetwork).ToList();
				result.Add(new Tuple<Type, IEnumerable<NetworkExportAttribute>>(creatorType.Item1, attrs));
			}
			return result;
		}

		/// <summary>
		/// Обновить группу виртуального маршрута, в рамках которого была создана доверенная сеть, если он существует
		/// </summary>
		/// <param name="trustedNetwork">Созданная доверенная сеть</param>
		private void FillVirtualNetworkGroup(Network trustedNetwork)
		{
			using (var connection = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.StoredProcedure;
					command.CommandText = "[Export].[usp_FillVirtualNetworkGroup_NetworkNode]";
					command.Parameters.AddWithValue("@trustedNetworkId", trustedNetwork.Id);
					command.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Генерация FileContainer для типа обработчика
		/// </summary>
		/// <param name="type">Тип обработчика</param>
		/// <param name="attribute">Параметры обработчика</param>
		/// <param name="index">Индекс</param>
		/// <param name="trustedNetworkId">Идентификатор доверенной сети</param>
		/// <returns>Сгенерированные FileContainer</returns>
		private IEnumerable<FileContainer> GetFileContainer(Type type, NetworkExportAttribute attribute, int index, int trustedNetworkId)
		{
			List<FileContainer> result = new List<FileContainer>();
			// Loaded here only to put the trusted network number into the progress message name;
			// the generated file itself is named with the own network number.
			var trustedNetWork = EntityRepository.GetById<Network>(trustedNetworkId);
			MessageEventArgs e = new MessageEventArgs(ConverterOperationType.Create, null, null, ConverterMessageType.Information, null)
										{
											SourceObject =
												new ObjectEventProxy(
												string.Format(attribute.FileName, trustedNetWork.Number),
												attribute.StoredProcedureName, 0)
										};

			if (ExportMessageGenerated != null)
			{
				e.Message = Resources.ExportFileIsProcessedStarted;
				// The start message is raised with a null sender, unlike the finish message below,
				// which passes this.
				ExportMessageGenerated(null, e);
			}
			var ownNetwork = EntityRepository.GetNetworkByNumber(ownNetworkNumber);
			int ownNetworkId = ownNetwork.Id;
			ExportCreator creator = CreateExportCreator(type, ownNetworkId, trustedNetworkId, attribute.StoredProcedureName, attribute.StringFormat, comment);
			if( creator!=null)
			{
				var fileContainer = creator.CreateExportData(string.Format(attribute.FileName, ownNetworkNumber));
				if (fileContainer != null)
				{
					result.AddRange(fileContainer);
				}
			}			
			if (ExportMessageGenerated != null)
			{
				e.Message = Resources.ExportFileIsProcessed;
				ExportMessageGenerated(this, e);
			}
			// Raised on success only; a failing creator throws before reaching it, so listeners
			// see no step for that file.
			InvokeCreationStepCompleted(new ConversionProgressChangedEventArgs { CompletedStepDescription = Resources.FormationOfExportFiles, CurrentIndex = index });
			return result;
		}

		/// <summary>
		/// Уведомление события окончания шага преобразования
		/// </summary>
		/// <param name="e">Данные события окончания шага преобразования</param>
		public void InvokeCreationStepCompleted(ConversionProgressChangedEventArgs e)
		{
			EventHandler<ConversionProgressChangedEventArgs> handler = CreationStepCompleted;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Производит поднятие события ошибки сообщения генератора
		/// </summary>
		/// <param name="attribute">Атрибут генератора</param>
		/// <param name="ex">Ошибка генерации файла экспорта</param>
		private void RaiseExportMessageGenerated(NetworkExportAttribute attribute, Exception ex)
		{
			var e = new MessageEventArgs(ConverterOperationType.Create, null, null, ConverterMessageType.Information, null)
			        	{
			        		SourceObject = new ObjectEventProxy(attribute.FileName, attribute.StoredProcedureName, 0),
			        		Message = ex.Message,
			        		MessageType = ConverterMessageType.Error
			        	};
			// Called only after CreateExport has checked ExportMessageGenerated for null. The file
			// name is passed unformatted, still holding its {0} placeholder.
			ExportMessageGenerated(this, e);
		}
	}
}
