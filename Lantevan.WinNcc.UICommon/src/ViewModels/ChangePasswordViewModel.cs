/*
 * Holds the current password and two entries of a new password as SecureString values for a
 * password change form, and raises a change notification on every assignment. ValidateProperty
 * checks each of the three by property name and returns a resource message for the first rule
 * broken. It returns null when the value passes or when the name is none of them.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Security;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.UICommon.Properties;

    public class ChangePasswordViewModel : DtoObjectViewModel
    {
        private SecureString firstPassword;

        private SecureString currentPassword;

        private SecureString secondPassword;

        /// <summary>
        /// This form uses a copy context with no source object and the ChangePasswordTemplate view,
        /// and starts with the flag off; the BaseDto constructor sets neither the template nor the
        /// flag.
        /// </summary>
        public ChangePasswordViewModel()
            : base(ContextFactory.GetCopyContext(null))
        {
            ViewModelTemplate = "ChangePasswordTemplate";
            ChangePasswordAfterAuthorisation = false;
        }

        public ChangePasswordViewModel(BaseDto model) : base(model)
        {
        }

        public bool ChangePasswordAfterAuthorisation
        {
            get; 
            set;
        }

        public SecureString CurrentPassword
        {
            get
            {
                return this.currentPassword;
            }

            set
            {
                // The field is stored before Notify, so listeners that re-read the property see
                // the new value.
                currentPassword = value;
                Notify(() => CurrentPassword);
            }
        }

        public SecureString FirstPassword
        {
            get
            {
                return firstPassword;
            }

            set 
            { 
                firstPassword = value; 
                Notify(() => FirstPassword);
            }
        }

        public SecureString SecondPassword
        {
            get
            {
                return secondPassword;
            }

            set
            {
                secondPassword = value;
                Notify(() => SecondPassword);
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (string.Equals(columnName, "CurrentPassword"))
            {
                // Null and empty are checked first, so Length is never read on null and an empty
                // entry gets the empty message rather than the length one.
                if (CurrentPassword == null || CurrentPassword.Length == 0)
                {
                    return Resources.PasswordCantBeEmpty;
                }

                // The current password is accepted at 6 to 32 characters, so a 7-character value
                // passes here even though it would fail the new-password minimum of 8.
                if (CurrentPassword.Length > 32 || CurrentPassword.Length < 6)
                {
                    return Resources.PasswordMustContainFrom6To32Symbols;
                }
            }

            if (string.Equals(columnName, "FirstPassword"))
            {
                if (FirstPassword == null || FirstPassword.Length == 0)
                {
                    return Resources.PasswordCantBeEmpty;
                }

                // Length is checked before symbols, so a 40-character entry reports the length
                // message even if its characters are also invalid.
                if (FirstPassword.Length > 32 || FirstPassword.Length < 8)
                {
                    return Resources.PasswordLengthMustBeBetween8And32Symbols;
                }

                if (!SymbolsChecker.CheckAllowedSymbols(FirstPassword))
                {
                    return Resources.InvalidPassword;
                }
            }

            if (string.Equals(columnName, "SecondPassword"))
            {
                if (SecondPassword == null || SecondPassword.Length == 0)
                {
                    return Resources.PasswordCantBeEmpty;
                }

                // The second entry gets the same length and symbol rules as the first.
                if (SecondPassword.Length > 32 || SecondPassword.Length < 8)
                {
                    return Resources.PasswordLengthMustBeBetween8And32Symbols;
                }

                if (!SymbolsChecker.CheckAllowedSymbols(SecondPassword))
                    {
                    return Resources.InvalidPassword;
                }
            }

            // Any other property name, or a value that meets all rules, yields null, meaning no
            // error.
            return null;
        }
    }
}
