using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;

namespace Lantevan.WinNcc.Workflow.Templates
{
	/// <summary>
	/// Базовый класс конвертера секций шаблона.
	/// Отвечает за создание набора операций по переносу секции шаблона на указанные узлы.
	/// </summary>
	public abstract class TemplateSectionConverter
	{
		#region Fields

		/// <summary>
		/// Shared with derived converters. The constructor does not check either argument for null.
		/// </summary>
		protected readonly IEntityRepository Repository;
		protected readonly TemplateSection Section;

		#endregion // Fields

		#region Constructor

		protected TemplateSectionConverter(
			TemplateSection section,
			IEntityRepository repository)
		{
			Repository = repository;
			Section = section;
		}

		#endregion

		/// <summary>
		/// Свойства для сравнения структур конвертеров.
		/// </summary>
		public TemplateSectionType SectionType
		{
			// Reads through Section, so a converter built with a null section throws here.
			get { return Section.SectionType; }
		}

		/// <summary>
		/// Перенос секции на узлы.
		/// </summary>
		/// <param name="networkNodes">Целевые узлы.</param>
		/// <returns>Операции перенсоса секции.</returns>
		public abstract IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes);

		#region Methods

		/// <summary>
		/// Создать операцию получения сущности по идентификатору.
		/// </summary>
		/// <param name="entityId">Идентификатор сущности.</param>
		/// <param name="domainModel">Модель сущнocnи.</param>
		/// <returns>Операция получения сущности.</returns>
		protected OperationBase CreateRetrieveOperation(int entityId, DomainModel domainModel)
		{
			// Retrieve operations carry only the "Id" entry in OperationData.
			var result = new OperationBase(domainModel, OperationMode.Retrieve, null);
			result.OperationData.Add("Id", entityId);

			return result;
		}

		/// <summary>
		/// Получить тип сущности по идентификатору.
		/// </summary>
		/// <param name="nodeId">Идентифкатор сущности.</param>
		/// <returns>Тип сущности.</returns>
		protected DomainModel GetNetworkNodeType(int nodeId)
		{
			// The node must exist, because the result is used directly to get its domain model.
			var networkNode = Repository.GetById<NetworkNode>(nodeId);
			return networkNode.GetDomainModel();
		}

		#endregion
	}
}
