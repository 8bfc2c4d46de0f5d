/*
 * Wraps one mobile provider's terminal settings for an editable form and checks each field as it
 * is edited. The constructor picks IP or DNS mode by testing the stored access point address. Both
 * address properties write into the same settings field, so the box edited last decides what is
 * saved. UseIP and UseDNS clear each other and re-announce both address properties. The string
 * indexer sends a property name to its validator, which returns an error message or null, and
 * checks an address only while its mode is active.
 */
using System;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.Validation;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class TerminalMobileProviderViewModel : BaseViewModel<TerminalMobileProviderSettings>
    {
        /// <summary>
        /// Every property setter writes straight into this object; the view model keeps only the
        /// two address texts and the two mode flags itself.
        /// </summary>
        private readonly TerminalMobileProviderSettings terminalMobileProviderSettings;

        public TerminalMobileProviderViewModel(TerminalMobileProviderSettings terminalMobileProviderSettings)
            : base(new ModelContextBase<TerminalMobileProviderSettings>(terminalMobileProviderSettings))
        {
            this.terminalMobileProviderSettings = terminalMobileProviderSettings;
            // A null address becomes empty so the IP test gets a string; anything that fails that
            // test, such as a host name, opens the form in DNS mode.
            var accessPointAddress = terminalMobileProviderSettings.AccessPointAddress ?? string.Empty;

            if (ValidateIPAddressFormat(accessPointAddress))
            {
                // Only the chosen mode's address box is filled and the other starts null;
                // assigning it also writes the same value back into the settings.
                this.UseIP = true;
                this.AccessPointIpAddress = accessPointAddress;
            }
            else
            {
                this.UseDNS = true;
                this.AccessPointDnsAddress = accessPointAddress;
            }
        }

        #region Properties

        #region AccessPointDnsAddress
        private string accessPointDnsAddress;

        public string AccessPointDnsAddress
        {
            get
            {
                return this.accessPointDnsAddress;
            }

            set
            {
                this.accessPointDnsAddress = value;
                this.terminalMobileProviderSettings.AccessPointAddress = value;
            }
        }
        #endregion

        #region AccessPointIpAddress
        private string accessPointIpAddress;

        public string AccessPointIpAddress
        {
            get
            {
                return this.accessPointIpAddress;
            }

            set
            {
                this.accessPointIpAddress = value;
                this.terminalMobileProviderSettings.AccessPointAddress = value;
            }
        }
        #endregion

        #region DnsMaxLength
        /// <summary>
        /// A fixed limit exposed as a property so bindings can read it; the DNS validator below
        /// does not consult it.
        /// </summary>
        public int DnsMaxLength
        {
            get
            {
                return 255;
            }
        }
        #endregion

        #region Name
        /// <summary>
        /// Shown as the first grid column, and the user cannot hide it.
        /// </summary>
        [Column("MobileProviderName", IsVisible = true, DisplayIndex = 0, CanChangeVisibility = false)]
        public string Name
        {
            get
            {
                return this.terminalMobileProviderSettings.Name;
            }

            set
            {
                // Stored lowercased, so the lowercase-only pattern in ValidateName sees the stored
                // form; assigning null throws when ToLower is called.
                this.terminalMobileProviderSettings.Name = value.ToLower();
                
            }
        }
        #endregion

        #region NameMaxLength
        public int NameMaxLength
        {
            get
            {
                return 10;
            }
        }
        #endregion

        #region Password
        public string Password
        {
            get
            {
                return this.terminalMobileProviderSettings.Password;
            }

            set
            {
                // Stored exactly as given, with no case change, unlike Name and UserName.
                this.terminalMobileProviderSettings.Password = value;
            }
        }
        #endregion

        #region PasswordMaxLength
        public int PasswordMaxLength
        {
            get
            {
                return 255;
            }
        }
        #endregion

        #region Phone
        /// <summary>
        /// Second grid column, also not hideable.
        /// </summary>
        [Column("MobileProviderPhone", IsVisible = true, DisplayIndex = 1, CanChangeVisibility = false)]
        public string Phone
        {
            get
            {
                return this.terminalMobileProviderSettings.Phone;
            }

            set
            {
                this.terminalMobileProviderSettings.Phone = value;
            }
        }
        #endregion

        #region PhoneMaxLength
        public int PhoneMaxLength
        {
            get
            {
                return 20;
            }
        }
        #endregion

        #region UseDNS
        private bool useDns;

        public bool UseDNS
        {
            get
            {
                return this.useDns;
            }
            set
            {
                this.useDns = value;
                // Setting true calls UseIP with false, which only stores and notifies, so the two
                // setters do not recurse into each other. Both address notifications then make the
                // indexer check the addresses again, and the now inactive one returns no error.
                this.Notify("UseDNS");
                if (value)
                {
                    this.UseIP = false;
                    Notify(() => AccessPointDnsAddress);
                    Notify(() => AccessPointIpAddress);
                }
            }
        }
        #endregion

        #region UseIP
        private bool useIp;

        public bool UseIP
        {
            get
            {
                return this.useIp;
            }
            set
            {
                // Mirror of UseDNS: true clears UseDNS and re-announces both address boxes.
                this.useIp = value;
                this.Notify("UseIP");
                if (value)
                {
                    this.UseDNS = false;
                    Notify(() => AccessPointDnsAddress);
                    Notify(() => AccessPointIpAddress);
                }
            }
        }
        #endregion

        #region UserName
        public string UserName
        {
            get
            {
                return terminalMobileProviderSettings.UserName;
            }

            set
            {
                // Lowercased like Name, and it throws on null in the same way.
                terminalMobileProviderSettings.UserName = value.ToLower();
            }
        }
        #endregion

        #region UserNameMaxLength
        public int UserNameMaxLength
        {
            get
            {
                return 10;
            }
        }
        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Returns an error message for the named property or null when it is valid; unknown names
        /// also give null.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == Names.Name)
                {
                    return this.ValidateName();
                }

                if (columnName == Names.Phone)
                {
                    return this.ValidatePhone();
                }

                if (columnName == Names.UserName)
                {
                    return this.ValidateUserName();
                }

                // An address box is checked only in its own mode, so bad leftover text in the
                // hidden box raises no error.
                if (columnName == Names.AccessPointDnsAddress &&
                    UseDNS)
                {
                    return this.ValidateAccessPointDnsAddress();
                }

                if (columnName == Names.AccessPointIpAddress &&
                    UseIP)
                {
                    return this.ValidateAccessPointIpAddress();
                }

                if (columnName == Names.Password)
                {
                    return this.ValidatePassword();
                }

                return null;
            }
        }

        private string ValidateAccessPointDnsAddress()
        {
            // An empty address passes; only non-empty text must be a valid DNS name.
            if (!string.IsNullOrEmpty(this.AccessPointDnsAddress))
            {
                if (!DnsNameValidator.ValidateUnicodeDnsName(this.AccessPointDnsAddress))
                {
                    return Resources.EnteredValueIsNotADnsName;
                }
            }

            return null;
        }

        private string ValidateAccessPointIpAddress()
        {
            if (!string.IsNullOrEmpty(this.AccessPointIpAddress))
            {
                if (!ValidateIPAddressFormat(this.AccessPointIpAddress))
                {
                    return Resources.EnteredValueIsNotAValidIPAddress;
                }
            }

            return null;
        }

        /// <summary>
        /// Shared by the constructor's mode choice and by IP validation, so both use the same rule
        /// for what counts as an IP address.
        /// </summary>
        private bool ValidateIPAddressFormat(string ipAddress)
        {
            return IpAddressValidator.Validate(ipAddress);
        }

        private string ValidateName()
        {
            // Name is the one required field; the other validators accept empty values.
            if (string.IsNullOrEmpty(this.Name))
            {
                return Resources.ParameterNameCantBeEmpty;
            }

            if (this.Name.Length > NameMaxLength)
            {
                return string.Format(Resources.parameterValueLengthExceeds, this.NameMaxLength);
            }

            // One or more lowercase Latin letters, digits, dashes or underscores. For example
            // "prov_1" passes and "prov 1" fails on the space; .NET's \d also accepts non-ASCII
            // digits.
            if (!Regex.IsMatch(this.Name, "^[-_a-z\\d]+$"))
            {
                return Resources.mayContainLatinLettersAndDashAndLodash;
            }

            return null;
        }

        private string ValidatePassword()
        {
            if (!string.IsNullOrEmpty(this.Password))
            {
                if (this.Password.Length > PasswordMaxLength)
                {
                    return string.Format(Resources.parameterValueLengthExceeds, this.PasswordMaxLength);
                }

                // Rejects Cyrillic letters, the percent sign or any whitespace anywhere in the
                // text, so "pass word" fails and "p@ss" passes.
                if (Regex.IsMatch(this.Password, @"[а-яА-ЯёЁ%\s]"))
                {
                    return Resources.MobileProviderPasswordIsIncorrect;
                }
            }

            return null;
        }

        private string ValidatePhone()
        {
            if (!string.IsNullOrEmpty(this.Phone))
            {
                // The upper limit is checked before the lower one, so a phone between 3 and 20
                // characters gets to the character check.
                if (this.Phone.Length > this.PhoneMaxLength)
                {
                    return string.Format(Resources.parameterValueLengthExceeds, this.PhoneMaxLength);
                }
                // For example "12" fails here, and "*100#" passes all three checks.
                if (this.Phone.Length < 3)
                {
                    return string.Format(Resources.parameterValueMinLength, 3);
                }
                // Only digits, '*' and '#' are allowed.
                if (!Regex.IsMatch(this.Phone, @"^[\d\*#]*$"))
                {
                    return Resources.MobileProviderPhoneIsIncorrect;
                }
            }

            return null;
        }

        private string ValidateUserName()
        {
            if (!string.IsNullOrEmpty(this.UserName))
            {
                if (this.UserName.Length > UserNameMaxLength)
                {
                    return string.Format(Resources.parameterValueLengthExceeds, UserNameMaxLength);
                }
                // Lowercase Latin letters, digits, '-', '.', '@' and '_'; an empty user name
                // passes.
                if (!Regex.IsMatch(UserName, "^[-.@_a-z\\d]*$"))
                {
                    return Resources.MobileProviderUserIsIncorrect;
                }
            }

            return null;
        }

        /// <summary>
        /// Property names are taken once from expressions, so renaming a property keeps the
        /// indexer's comparisons in step.
        /// </summary>
        private static class Names
        {
            internal readonly static string AccessPointDnsAddress = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.AccessPointDnsAddress);

            internal readonly static string AccessPointIpAddress = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.AccessPointIpAddress);

            internal readonly static string Name = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.Name);

            internal readonly static string Password = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.Password);

            internal readonly static string Phone = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.Phone);

            internal readonly static string UserName = NameOf<TerminalMobileProviderViewModel>.Property<string>(x => x.UserName);
        }

        #endregion
    }
}
