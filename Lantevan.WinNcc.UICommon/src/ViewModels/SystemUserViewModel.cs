/*
 * Presents one system user account for editing. The name and description are read from and written
 * to the wrapped DTO through DtoProxy, and the password change date is read-only. The two
 * passwords stay in SecureString properties on the view model itself. Validation runs through
 * ValidateProperty for new accounts only, checking the name and both passwords against length and
 * symbol rules, and the dirty check set in the context constructor looks only at the description.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Attributes;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Вью модель пользователя системы.
    /// </summary>
    [ObjectOperationModel("NewAccount", ImageName = "imgSystemUser", ObjectType = typeof(SystemUserDto))]
    public class SystemUserViewModel : DtoObjectViewModel, IOptionalParametersView
    {
        /// <inheritdoc />
        public SystemUserViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "SystemUserTemplate";
            // Reports unsaved changes only when ChangedProperties contains "Description"; a change
            // recorded under any other name, such as the name or a password, does not make the
            // model dirty.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "Description" }.Contains(s));
        }

        /// <inheritdoc />
        public SystemUserViewModel(BaseDto model)
            : base(model)
        {
        }

        /// <summary>
        /// Первый пароль.
        /// </summary>
        public SecureString FirstPassword { get; set; }

        /// <summary>
        /// Дата последней смены пароля.
        /// </summary>
        public DateTime LastChangePasswordDate
        {
            get
            {
                return this.DtoProxy.LastChangePasswordDate;
            }
        }

        /// <summary>
        /// Второй пароль.
        /// </summary>
        public SecureString SecondPassword { get; set; }

        /// <summary>
        /// Описание пользователя системы.
        /// </summary>
        public string SystemUserDescription
        {
            get
            {
                return this.DtoProxy.Description;
            }

            set
            {
                this.DtoProxy.Description = value;
            }
        }

        /// <summary>
        /// Имя.
        /// </summary>
        public string SystemUserName
        {
            get
            {
                return this.DtoProxy.Name;
            }

            set
            {
                // The name is stored trimmed, so "  admin " becomes "admin", and the getter and
                // the length and symbol checks below all see the trimmed text.
                this.DtoProxy.Name = value.Trim();
            }
        }

        public ActionParameter GetOptionalParameters()
        {
            return default(ActionParameter);
        }

        /// <inheritdoc />
        protected override string ValidateProperty(string columnName)
        {
            // An account with a positive Id already exists, so every property passes; the rules
            // below apply only to a new account, whose Id is zero or less.
            if (DtoProxy.Id > 0)
            {
                return null;
            }

            if (columnName == "SystemUserName")
            {
                if (string.IsNullOrEmpty(this.SystemUserName) || string.IsNullOrWhiteSpace(this.SystemUserName))
                {
                    return Resources.NameCantBeEmpty;
                }

                // Length is counted after trimming: 50 characters pass, 51 fail.
                if (this.SystemUserName.Length > 50)
                {
                    return Resources.UserNameLengthCantExceed50Symbols;
                }

                if (!(SymbolsChecker.CheckAlphabetAndDigitNumbers(this.SystemUserName)))
                {
                    return Resources.InvalidUserName;
                }
            }

            if (string.Equals(columnName, "FirstPassword"))
            {
                if (this.FirstPassword == null || this.FirstPassword.Length == 0)
                {
                    return Resources.PasswordCantBeEmpty;
                }

                // The password must hold 8 to 32 characters: 7 fails, 8 and 32 pass, 33 fails, and
                // the length is read from the SecureString without exposing its content.
                if (this.FirstPassword.Length > 32 || this.FirstPassword.Length < 8)
                {
                    return Resources.PasswordLengthMustBeBetween8And32Symbols;
                }

                if (!(SymbolsChecker.CheckAllowedSymbols(this.FirstPassword)))
                {
                    return Resources.InvalidPassword;
                }
            }

            // The second password goes through the same three checks on its own; nothing here
            // compares it with the first.
            if (string.Equals(columnName, "SecondPassword"))
            {
                if (this.SecondPassword == null || this.SecondPassword.Length == 0)
                {
                    return Resources.PasswordCantBeEmpty;
                }

                if (this.SecondPassword.Length > 32 || this.SecondPassword.Length < 8)
                {
                    return Resources.PasswordLengthMustBeBetween8And32Symbols;
                }

                if (!(SymbolsChecker.CheckAllowedSymbols(this.SecondPassword)))
                {
                    return Resources.InvalidPassword;
                }
            }

            return null;
        }
    }
}
