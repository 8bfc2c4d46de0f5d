using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления для связи пользователя с подразделением
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.UserDivisionLink)]
    public class UserDivisionLinkViewModel : BaseLinkViewModel
    {
        /// <summary>
        /// Контекст подразделения
        /// </summary>
        private DtoContext division;

        /// <summary>
        /// Контекст сети подразделения
        /// </summary>
        private DtoContext divisionNetwork;

        /// <summary>
        /// Контекст пользователя
        /// </summary>
        private DtoContext user;

        /// <summary>
        /// Контекст сети пользователя
        /// </summary>
        private DtoContext userNetwork;

        /// <summary>
        /// <see cref="UserDivisionLinkViewModel"/>.
        /// </summary>
        /// <param name="context"><see cref="IModelContext{Contracts.Dto.BaseDto}"/>.</param>
        public UserDivisionLinkViewModel(IModelContext<BaseDto> context)
            : base(context) 
        {
        }

        /// <summary>
        /// <see cref="UserDivisionLinkViewModel"/>.
        /// </summary>
        /// <param name="model"><see cref="BaseDto"/>.</param>
        public UserDivisionLinkViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        /// <summary>
        /// Описание подразделения
        /// </summary>
        [Column("Description", TemplateName = "DescriptionTemplate", DisplayIndex = 3)]
        public string DivisionDescription
        {
            get { return Division.Proxy.Description; }
        }

        /// <summary>
        /// Наименование подразделения со связью
        /// </summary>
        [Column("name", CanFilter = true, TemplateName = "DivisionRegistrationNameTemplate", CanChangeVisibility = false, SortDirection = ColumnSortDirection.Ascending)]
        public string DivisionName
        {
            get { return Division.Proxy.Name; }
        }

        /// <summary>
        /// Наименование сети подразделения
        /// </summary>
        [Column("Network", CanFilter = false, IsVisible = false, DisplayIndex = 2)]
        public string DivisionNetworkName
        {
            get { return DivisionNetwork.Proxy.Name; }
        }

        /// <summary>
        /// Состояние связи обьекта.
        /// </summary>
        public string LinkStatusesString
        {
            get
            {
                // если тексте состояний нет, то генерируем его
                if (string.IsNullOrEmpty(LinkStatusText))
                {
                    // The user case is checked first, so when UserId and DivisionId are equal the
                    // user wording is chosen.
                    if (IsLinkedObjectUser())
                    {
                        // Without a technical reason the link is shown as coming straight from the
                        // own network, otherwise as coming through registration in a division.
                        if (!HasTechnicalReason)
                        {
                            return Resources.LinkToUserFromOwnNetwork;
                        }

                        return Resources.LinkToUserFromOwnNetworkThroughRegistrationInDivision;
                    }

                    if (IsLinkedObjectDivision())
                    {
                        if (!HasTechnicalReason)
                        {
                            return Resources.LinkToDivisionFromOwnNetwork;
                        }

                        return Resources.LinkToDivisionFromOwnNetworkThroughRegistrationInDivision;
                    }
                }

                // Reached also when the stored text is empty and neither end matches; the empty or
                // null text is then returned as is.
                return LinkStatusText;
            }
        }

        /// <summary>
        /// Описание пользователя
        /// </summary>
        [Column("Description", TemplateName = "DescriptionTemplate", IsVisible = true, DisplayIndex = 3)]
        public string UserDescription
        {
            get { return User.Proxy.Description; }
        }

        /// <summary>
        /// Номер внутренней сети подпользователя
        /// </summary>
        [Column("Identifier", IsVisible = true, DisplayIndex = 1)]
        public string UserInnerNetworkId
        {
            // Both numbers are shown as at least four upper-case hex digits separated by a space,
            // for example 26 and 300 give "001A 012C".
            get { return string.Format("{0:X4} {1:X4}", UserNetwork.Proxy.Number, User.Proxy.InnerNetworkIdentifier); }
        }

        /// <summary>
        /// ФИО пользователя со связью
        /// </summary>
        [Column("name", CanFilter = true, MappedColumnName = "UserName", TemplateName = "UserRegistrationNameTemplate", CanChangeVisibility = false)]
        public string UserName
        {
            get { return User.Proxy.Name; }
        }

        /// <summary>
        /// Наименование сети пользователя
        /// </summary>
        [Column("Network", CanFilter = false, IsVisible = false, DisplayIndex = 2)]
        public string UserNetworkName
        {
            get { return UserNetwork.Proxy.Name; }
        }

        /// <summary>
        /// Контекст подразделения
        /// </summary>
        private DtoContext Division
        {
            get
            {
                // Loaded on first read and kept until an update event clears it.
                return division ?? (division = ContextFactory.GetContext(Proxy.DivisionId, DomainModel.Division));
            }
        }

        /// <summary>
        /// Контекст сети подразделения
        /// </summary>
        private DtoContext DivisionNetwork
        {
            get
            {
                // Depends on the division context, so reading it also loads the division if
                // needed.
                return divisionNetwork ?? (divisionNetwork = ContextFactory.GetContext(Division.Proxy.NetworkId, DomainModel.Network));
            }
        }

        /// <summary>
        /// Контекст пользователя
        /// </summary>
        private DtoContext User
        {
            get
            {
                return user ?? (user = ContextFactory.GetContext(Proxy.UserId, DomainModel.User));
            }
        }

        /// <summary>
        /// Контекст сети пользователя
        /// </summary>
        private DtoContext UserNetwork
        {
            get
            {
                // Depends on the user context, so reading it also loads the user if needed.
                return userNetwork ?? (userNetwork = ContextFactory.GetContext(User.Proxy.NetworkId, DomainModel.Network));
            }
        }

        /// <summary>
        /// Метод для связывания режима отображения и команды отображения списка
        /// </summary>
        /// <returns>
        /// ID привязанного объекта.
        /// </returns>
        protected override int GetLinkedObjectId()
        {
            // The link is seen from whichever end is the current context: if the context is the
            // division, the user is the linked object; any other context id yields the
            // division id.
            return ContextId == Proxy.DivisionId ? Proxy.UserId : Proxy.DivisionId;
        }

        /// <summary>
        /// Дополнительная обработка объектов на события об обновлении
        /// </summary>
        /// <param name="eventsData">
        /// Данные для событий
        /// </param>
        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // Both the user and division checks match against the single linked object id, so only
            // the end that is linked from this view is refreshed; an update to the other end is
            // not caught here.
            var isUserObjectUpdated = HasObjectEvent(DomainModel.User, new[] { LinkedObjectId }, eventsData);
            if (isUserObjectUpdated)
            {
                // Clearing the cached context makes the next property read fetch it again through
                // ContextFactory; the notifications below make the bindings read it.
                user = null;
                Notify(() => UserName);
                Notify(() => UserDescription);
            }

            var isDivisionObjectUpdated = HasObjectEvent(DomainModel.Division, new[] { LinkedObjectId }, eventsData);
            if (isDivisionObjectUpdated)
            {
                division = null;
                Notify(() => DivisionName);
                Notify(() => DivisionDescription);
            }

            // The network contexts are checked only if they were already loaded, since a network
            // never read needs no refresh and reading it here would load it.
            if (divisionNetwork != null)
            {
                var isDivisionNetworkUpdated = HasObjectEvent(DomainModel.Network, new int[] { divisionNetwork.Proxy.Id }, eventsData);
                if (isDivisionNetworkUpdated)
                {
                    divisionNetwork = null;
                    Notify(() => DivisionNetworkName);
                    // This name is raised as a plain string because this class has no such
                    // property to point a lambda at.
                    Notify("DivisionInnerNetworkId");
                }
            }

            if (userNetwork != null)
            {
                var isUserNetworkUpdated = HasObjectEvent(DomainModel.Network, new int[] { userNetwork.Proxy.Id }, eventsData);
                if (isUserNetworkUpdated)
                {
                    // The user network context is cleared but the user context is kept, so the
                    // next read looks up the network again from the cached user's NetworkId.
                    userNetwork = null;
                    Notify(() => UserNetworkName);
                    Notify(() => UserInnerNetworkId);
                }
            }

            // The base handling runs last, after the cached contexts have been reset.
            base.ProcessAdditionalActions(eventsData);
        }

        /// <summary>
        /// Проверяет наличие привязки объекта к подразделению.
        /// </summary>
        /// <returns>
        /// Возвращает <c>true</c>, если привязка к подразделению существует.
        /// </returns>
        private bool IsLinkedObjectDivision()
        {
            return GetLinkedObjectId() == Proxy.DivisionId;
        }

        /// <summary>
        /// Проверяет наличие привязки объекта к пользователю.
        /// </summary>
        /// <returns>
        /// Возвращает <c>true</c>, если привязка к пользователю существует.
        /// </returns>
        private bool IsLinkedObjectUser()
        {
            return GetLinkedObjectId() == Proxy.UserId;
        }
    }
}
