using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    /// <summary>
    /// Содержит правила обработки изменения параметров подразделений.
    /// </summary>
    internal class DivisionPropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса
        /// <see cref="DivisionPropertiesProcessor" />.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий прикладных объектов ИКБ.
        /// </param>
        /// <param name="operations">
        /// Коллекция загружаемых операций.
        /// </param>
        public DivisionPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messages = new List<ImportOperationDto>();
            if (operation.ObjectType != DomainModel.Division)
            {
                return messages;
            }

            if (operation.OperationMode == OperationMode.Update)
            {
                // Get("Name") is read only after a Contains check, so an Edit without a Name, an
                // empty name or an unknown division yields no notice.
                var division = GetExistingEntityObject<Division>(operation, "Id");
                var candidateName = operation.OperationData.Contains("Name") ? Convert.ToString(operation.OperationData.Get("Name")) : null;
                if (division != null && !string.IsNullOrEmpty(candidateName) && candidateName != division.Name)
                {
                    messages.Add(new ImportOperationDto(ImportAnalyzerCategories.DivisionPropertiesChangesCategory, DomainModel.Division,
                        string.Format(ImportAnalyzerMessages.NameChangedMessage, candidateName, division.Name)));
                }
            }

            if (operation.OperationMode == OperationMode.Create)
            {
                // An added division is reported by name; the Name key must be present.
                var divisionName = operation.OperationData.Get("Name").ToString();
                messages.Add(new ImportOperationDto(ImportAnalyzerCategories.AddedDivisionsCategory, DomainModel.Division, divisionName));
            }

            if (operation.OperationMode == OperationMode.Delete)
            {
                // Deleting a division not in the repository gives no notice, since its name cannot
                // be shown.
                var division = GetExistingEntityObject<Division>(operation, "Id");
                if (division != null)
                {
                    messages.Add(new ImportOperationDto(ImportAnalyzerCategories.DeletedDivisionsCategory, DomainModel.Division, division.Name));
                }
            }

            return messages;
        }
    }
}
