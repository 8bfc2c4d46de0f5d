/*
 * Wraps a system user for display as one row of the user list. It exposes the description,
 * password-change date and name through DtoProxy, and column attributes set their order,
 * visibility, sorting and filtering. A row can be built from a SystemUserDto or from a model
 * context, and either is passed straight to the base class. Only the description has a setter; the
 * date and name are read-only.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Модель пользователя в списке пользователей.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.SystemUser)]
    public class SystemUserInListViewModel : ItemInListViewModel
    {
        public SystemUserInListViewModel(SystemUserDto model)
            : base(model)
        {
        }

        public SystemUserInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Описание профиля.
        /// </summary>
        [Column("Description", IsVisible = true, DisplayIndex = 2,
            CanChangeVisibility = true)]
        public override string Description
        {
            get { return DtoProxy.Description; }
            // The value is passed to DtoProxy.Description; this class keeps no copy of it.
            set { DtoProxy.Description = value; }
        }

        /// <summary>
        /// Дата смены пароля пользователя.
        /// </summary>
        [Column("PasswordChangeDate", IsVisible = true, DisplayIndex = 1,
            CanChangeVisibility = true, DateTimeFormatRequired = true)]
        public DateTime LastChangePasswordDate
        {
            get { return DtoProxy.LastChangePasswordDate; }
        }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        [Column("name", IsVisible = true, DisplayIndex = 0,
            CanChangeVisibility = false,
            SortDirection = ColumnSortDirection.Ascending,
            TemplateName = "SystemUserNameTemplate", CanFilter = true,
            MappedColumnName = "Login")]
        public string ObjectName
        {
            // The column key is name but it maps to Login, while the shown value comes from
            // DtoProxy.Name. It comes first in display order, sorts ascending, can be filtered,
            // and cannot be hidden by the user.
            get { return DtoProxy.Name; }
        }
    }
}
