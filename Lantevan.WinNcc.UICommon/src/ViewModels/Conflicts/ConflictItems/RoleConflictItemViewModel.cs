/*
 * Builds the description text for a conflict tied to an applied task, using the task's display
 * name. A static dictionary maps each task id to its name and is loaded once from the service with
 * every applied task. The constructor queries the service by Id for any id missing from it, caches
 * the result and throws if nothing is found. GetFormatedConflictDescription reads the name from
 * that dictionary and relies on the constructor having cached it.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.License;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Элемент конфликта, который содержит информацию о конфликте с ролью в СВН.
    /// </summary>
    public class RoleConflictItemViewModel : ConflictItemViewModel
    {
        #region fields

        /// <summary>
        /// Словарь ролей. Для уменьшения кол-ва запросов к WCF-сервису.
        /// </summary>
        private static readonly IDictionary<int, string> roles = ViewModel.service.GetEntityObjectsByQuery(
            new QueryObject(DomainModel.AppliedTask, false, false)).OfType<AppliedTaskDto>().ToDictionary(k => k.Id, v => GetAppliedTaskName(v));

        /// <summary>
        /// Key into the shared roles dictionary, which the constructor ensures contains this id.
        /// </summary>
        private readonly int appliedTaskId;

        #endregion

        #region costructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RoleConflictItemViewModel"/>.
        /// </summary>
        /// <param name="conflictType">Тип конфликта.</param>
        /// <param name="participants">Участники конфликта.</param>
        /// <param name="appliedTaskId">ID задачи на применение.</param>
        public RoleConflictItemViewModel(ConflictTypeDto conflictType, IEnumerable<ParticipantDto> participants, int appliedTaskId)
            : base(conflictType, participants)
        {
            this.appliedTaskId = appliedTaskId;
            // Ids not present at the static load are fetched one at a time and cached for later
            // instances.
            if (!roles.ContainsKey(appliedTaskId))
            {
                var query = new QueryObject(DomainModel.AppliedTask, false, false);
                query.Filters["Id"] = appliedTaskId;
                var appliedTask = ViewModel.service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>().FirstOrDefault();
                // An unknown id throws, so no instance exists without a cached name.
                if (appliedTask == null)
                {
                    throw new ArgumentException("AppliedTaskId not found");
                }

                roles.Add(appliedTaskId, GetAppliedTaskName(appliedTask));
            }
        }

        #endregion

        #region overrides

        /// <inheritdoc/>
        public override string GetFormatedConflictDescription(bool withBoldText = true)
        {
            if (ConflictItemViewModel.conflictTypeNumbers.ContainsKey(this.ConflictTypeNumber))
            {
                var tuple = ConflictItemViewModel.conflictTypeNumbers[this.ConflictTypeNumber];
                // Example: Item1 "A" and cached name "Admin" give A "Admin"; the line below then
                // adds Item2, giving A "Admin"(B), with the first part bold only if requested.
                var text = string.Format("{0} \"{1}\"", tuple.Item1, roles[this.appliedTaskId]);
                return string.Format("{0}({1})", withBoldText ? this.GetBoldText(text) : text, tuple.Item2);
            }

            // Unknown conflict type numbers return null rather than throwing.
            return null;
        }

        /// <summary>
        /// Получает имя задачи на применение
        /// </summary>
        /// <param name="appliedTaskDto">полученная задача на применение</param>
        /// <returns>готовое имя задачи</returns>
        private static string GetAppliedTaskName(AppliedTaskDto appliedTaskDto)
        {
            // Example: name "Operator" with non-empty attributes summarized as "S" gives "Operator
            // (S)", and empty attributes give just "Operator".
            string licObjectName = appliedTaskDto.GetLicenseObjectAttributes().IsEmpty() ? string.Empty : string.Format(" ({0})", appliedTaskDto.GetLicenseObjectAttributes().GetSummary());
            return appliedTaskDto.Name + licObjectName;
        }
        #endregion
    }
}
