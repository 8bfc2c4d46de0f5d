using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления пользователя в списке 
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.User)]
    public class UserInListViewModel : NetworkObjectInListViewModel
    {	
        /// <summary>
        /// Конструктор представления пользователя
        /// </summary>
        /// <param name="model">Пользователь</param>
        public UserInListViewModel(UserDto model)
            : base(model)
        {

        }

        /// <summary>
        /// Конструктор представления пользователя
        /// </summary>
        /// <param name="context">контекст объекта пользователя</param>
        public UserInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {

        }

        /// <summary>
        /// Внутренний сетевой идентификатор узла пользователя
        /// </summary>
        [Column("Identifier", DisplayIndex = 2, IsVisible = false)]
        public string InnerNetworkId
        {
            get
            {
                // Both parts are uppercase hex padded to at least four digits, for example network
                // 26 and identifier 255 give "001A 00FF"; larger values widen rather than
                // truncate.
                return String.Format("{0:X4} {1:X4}", Network.Proxy.Number, DtoProxy.InnerNetworkIdentifier);
            }
        }

        /// <summary>
        /// признак доступности к привязке
        /// </summary>
        public bool IsAvailableToLink
        {
            // A user is offered for linking only when its collective type identifier is non-zero;
            // zero means not linkable.
            get { return DtoProxy.CollectiveTypeIdentifier != 0; }
        }

        /// <summary>
        /// Имя пользователя
        /// </summary>
        [Column("name", DisplayIndex = 1, CanFilter = true, MappedColumnName = "Name", TemplateName = "UserNameTemplate", CanChangeVisibility = false, IsVisible = true, SortDirection = ModelContracts.Enumerations.ColumnSortDirection.Ascending)]
        public override string ObjectName
        {
            get
            {
                // Overridden only to attach the sorted, always-visible name column; the value
                // itself comes unchanged from the base class.
                return base.ObjectName;
            }
        }
    }
}
