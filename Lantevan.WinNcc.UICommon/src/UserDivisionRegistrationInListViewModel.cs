/*
 * View model for one user-to-division registration row in a list, marked with DefaultViewForType
 * for that domain model. It shows the division name and the user login, both read from DtoProxy
 * each time they are fetched. Their Column metadata puts the login at display index 2 and the
 * division at 3, and only the division column sets an ascending sort. When a batch of events
 * arrives, ProcessAdditionalActions raises change notifications for whichever name may have
 * changed, so bindings read it again.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lantevan.WinNcc.Contracts;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.ModelContracts.Enumerations;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Модель представления, обрабатывающая подключение пользователя к филиалу.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.UserDivisionRegistration)]
    public class UserDivisionRegistrationInListViewModel : ItemInListViewModel
    {
        #region Constructors

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="UserDivisionRegistrationInListViewModel"/>.
        /// </summary>
        /// <param name="model">DTO.</param>
        public UserDivisionRegistrationInListViewModel(BaseDto model)
            : base(model)
        {
        }

        /// <summary>
        /// Создаёт новый экземпляр класса <see cref="UserDivisionRegistrationInListViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        public UserDivisionRegistrationInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Наименование филиала.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = ""),
         SuppressMessage("Microsoft.Maintainability", "CA1822:MarkMembersAsStatic", Justification = ""),
         Column("name", MappedColumnName = "DivisionName", DisplayIndex = 3, CanFilter = true, TemplateName = "DivisionRegistrationNameTemplate", SortDirection = ColumnSortDirection.Ascending)]
        public string DivisionName => DtoProxy.DivisionName;

        /// <summary>
        /// Логин пользователя.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = ""),
         SuppressMessage("Microsoft.Maintainability", "CA1822:MarkMembersAsStatic", Justification = ""),
         Column("name", MappedColumnName = "UserName", DisplayIndex = 2, CanFilter = true, TemplateName = "UserRegistrationNameTemplate")]
        public string UserName => DtoProxy.UserName;

        #endregion

        #region Implementation of ItemInListViewModel

        /// <summary>
        /// Обновляет имена пользователя и филиала при изменении соответствующих объектов.
        /// </summary>
        /// <param name="eventsData">Данные событий.</param>
        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // Both ids are read from the current DTO, so events are matched only against the user
            // and division this row points to now.
            int userId = DtoProxy.UserId;

            int divisionId = DtoProxy.DivisionId;

            // HasObjectEvent gets the domain model and a one-element id array. On a matching user
            // event only UserName is notified, since the login is the only value here that comes
            // from the user.
            if (HasObjectEvent(DomainModel.User, new[] { userId }, eventsData))
            {
                Notify(() => UserName);
            }

            // This check is independent of the user check, so a batch that touches both objects
            // raises both notifications, and a batch that touches neither raises none.
            if (HasObjectEvent(DomainModel.Division, new[] { divisionId }, eventsData))
            {
                Notify(() => DivisionName);
            }
        }

        #endregion
    }
}
