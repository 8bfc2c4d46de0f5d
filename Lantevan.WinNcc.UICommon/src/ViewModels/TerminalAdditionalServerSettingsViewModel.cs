/*
 * Backs the "additional" page of a terminal server's settings dialog, reading and writing every
 * value straight through SettingsDelegate, which is called anew on each access rather than cached.
 * Three lookup dictionaries map display texts to the values stored for autoconnect, Citrix server
 * type and RDP client, each with an empty-string entry for leaving the choice to the terminal.
 * Window geometry is stored in the settings as one string, either "WIDTHxHEIGHT" or "N%". Here it
 * is mirrored in three integer fields plus a tri-state mode flag. IniWindowGeometry parses that
 * string once at construction, and every later change to the mode or to a number rewrites it.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Text.RegularExpressions;

    using Lantevan.WinNcc.Contracts.Terminal;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    ///     Дополнительные параметры настроек клиента.
    /// </summary>
    public class TerminalAdditionalServerSettingsViewModel : BaseViewModel<TerminalServerSettings>
    {
        #region Fields

        /// <summary>
        /// Lowest percent accepted by ValidateProperty in percent mode; a stored value of 1% to 9%
        /// still parses at load and is then reported by validation.
        /// </summary>
        private const int MinimalGeometryPercent = 10;

        /// <summary>
        /// Minimum width and height in pixels, checked by ValidateProperty only while
        /// IsSizableWindowGeometry is true, and also inserted into the error text.
        /// </summary>
        private const int MinimalGeometryWidthResolution = 100;

        private const int MinimalGeometryHeightResolution = 100;

        /// <summary>
        /// Maps display text to stored value; the empty-string value stands for leaving the setting
        /// as marked on the terminal.
        /// </summary>
        private Dictionary<string, string> autoconnectList;

        private Dictionary<string, string> citrixServerTypeList;

        /// <summary>
        /// Null means no geometry is stored, false means percent mode and true means an explicit
        /// size; the setter keeps the settings string in step with this choice.
        /// </summary>
        private bool? isSizableWindowGeometry;

        private Dictionary<string, string> rdpApplicationNameList;

        /// <summary>
        /// The numbers for both modes are kept while the other mode is active, so switching back
        /// writes the last values entered; IniWindowGeometry seeds them with 800, 600 and 100.
        /// </summary>
        private int windowGeometryHeight;

        private int windowGeometryPercent;

        private int windowGeometryWidth;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalAdditionalServerSettingsViewModel" /> class.
        /// </summary>
        /// <param name="settingsDelegate">Параметры.</param>
        public TerminalAdditionalServerSettingsViewModel(Func<TerminalServerSettings> settingsDelegate)
            : base(new ModelContextBase<TerminalServerSettings>(null))
        {
            // SettingsDelegate must be set before Initialize, because IniWindowGeometry reads the
            // stored geometry through it; the base context is built with null, so the settings
            // object is reached only through this delegate.
            this.SettingsDelegate = settingsDelegate;
            this.ViewModelTemplate = "TerminalServerAdditionalProperties";
            this.Name = Resources.Additional;
            this.Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the autoconnect.
        /// </summary>
        /// <value>
        /// The autoconnect.
        /// </value>
        public string Autoconnect
        {
            get
            {
                // Null becomes an empty string so that an unset value matches the
                // AsMarkedOnTerminal entry, whose stored value is empty; CitrixServerType and
                // RdpApplicationName do the same.
                return this.SettingsDelegate().Autoconnect ?? string.Empty;
            }

            set
            {
                // Choosing the AsMarkedOnTerminal entry writes back an empty string, not null.
                this.SettingsDelegate().Autoconnect = value;
            }
        }

        /// <summary>
        ///     Gets the autoconnect elements list.
        /// </summary>
        /// <value>
        ///     The autoconnect elements list.
        /// </value>
        public IEnumerable AutoconnectList
        {
            get
            {
                return this.autoconnectList;
            }
        }

        /// <summary>
        ///     Gets or sets the citrix application name.
        /// </summary>
        public string CitrixApplicationName
        {
            get
            {
                return this.SettingsDelegate().CitrixApplicationName;
            }

            set
            {
                this.SettingsDelegate().CitrixApplicationName = value;
            }
        }

        /// <summary>
        ///     Gets or sets the citrix server type.
        /// </summary>
        public string CitrixServerType
        {
            get
            {
                return this.SettingsDelegate().CitrixServerType ?? string.Empty;
            }

            set
            {
                this.SettingsDelegate().CitrixServerType = value;
            }
        }

        /// <summary>
        ///     Gets the citrix server type list.
        /// </summary>
        public IEnumerable CitrixServerTypeList
        {
            get
            {
                return this.citrixServerTypeList;
            }
        }

        /// <summary>
        ///     Gets or sets the visual name в списке серверов.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.SettingsDelegate().DisplayName;
            }

            set
            {
                this.SettingsDelegate().DisplayName = value;
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether window geometry will be specified in percents.
        /// </summary>
        /// <value>
        ///     If <c>true</c>, window geometry is sizable, otherwise will be specified in percents.
        /// </value>
        public bool? IsSizableWindowGeometry
        {
            get
            {
                return this.isSizableWindowGeometry;
            }

            set
            {
                // The setter stores the string built from the fields of the chosen mode. False
                // with WindowGeometryPercent 80 stores "80%", and true with 1024 and 768 stores
                // "1024x768". Null removes the geometry from the settings.
                this.isSizableWindowGeometry = value;
                if (this.isSizableWindowGeometry != null)
                {
                    if (this.isSizableWindowGeometry == false)
                    {
                        this.SetWindowGeometryPercent();
                    }
                    else if (this.isSizableWindowGeometry == true)
                    {
                        this.SetWindowGeometrySize();
                    }
                }
                else
                {
                    this.SettingsDelegate().WindowGeometry = null;
                }

                // All three numbers are announced as changed so the view re-reads them along with
                // their mode-dependent validation.
                this.Notify("IsSizableWindowGeometry");
                this.Notify(() => this.WindowGeometryWidth);
                this.Notify(() => this.WindowGeometryHeight);
                this.Notify(() => this.WindowGeometryPercent);
            }
        }

        /// <summary>
        ///     Gets the protocol.
        /// </summary>
        /// <value>
        ///     The protocol.
        /// </value>
        public string Protocol
        {
            get
            {
                return this.SettingsDelegate().Protocol;
            }
        }

        /// <summary>
        ///     Gets or sets the rdp application name.
        /// </summary>
        public string RdpApplicationName
        {
            get
            {
                return this.SettingsDelegate().RdpApplicationName ?? string.Empty;
            }

            set
            {
                this.SettingsDelegate().RdpApplicationName = value;
            }
        }

        /// <summary>
        ///     Gets the RDP application name application name list.
        /// </summary>
        public IEnumerable RdpApplicationNameList
        {
            get
            {
                return this.rdpApplicationNameList;
            }
        }

        /// <summary>
        ///     Gets or sets the settings delegate.
        /// </summary>
        /// <returns>Настройки.</returns>
        public Func<TerminalServerSettings> SettingsDelegate { get; private set; }

        /// <summary>
        ///     Gets or sets the window geometry height.
        /// </summary>
        public int WindowGeometryHeight
        {
            get
            {
                return this.windowGeometryHeight;
            }

            set
            {
                this.windowGeometryHeight = value;
                // Rewrites the stored string as a size whatever the current mode is, so setting
                // width or height while the mode is false or null replaces a percent or absent
                // value with "WxH".
                this.SetWindowGeometrySize();
            }
        }

        /// <summary>
        ///     Gets or sets the window geometry percent.
        /// </summary>
        public int WindowGeometryPercent
        {
            get
            {
                return this.windowGeometryPercent;
            }

            set
            {
                this.windowGeometryPercent = value;
                // Stores "N%" regardless of mode; the range is checked only in ValidateProperty.
                this.SetWindowGeometryPercent();
            }
        }

        /// <summary>
        ///     Gets or sets the window geometry width.
        /// </summary>
        public int WindowGeometryWidth
        {
            get
            {
                return this.windowGeometryWidth;
            }

            set
            {
                this.windowGeometryWidth = value;
                this.SetWindowGeometrySize();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Провалидировать свойство.
        /// </summary>
        /// <param name="columnName">Имя свойства.</param>
        /// <returns>Текст ошибки.</returns>
        protected override string ValidateProperty(string columnName)
        {
            // Each rule applies only to the field of the active mode. A width of 50 fails with the
            // 100-pixel message when IsSizableWindowGeometry is true, but is not checked in
            // percent or null mode. Anything not caught goes on to the base validation.
            if (columnName == "WindowGeometryWidth" && this.IsSizableWindowGeometry == true && this.WindowGeometryWidth < MinimalGeometryWidthResolution)
            {
                return string.Format(Resources.MinGeometryWidthError, MinimalGeometryWidthResolution);
            }

            if (columnName == "WindowGeometryHeight" && this.IsSizableWindowGeometry == true && this.WindowGeometryHeight < MinimalGeometryHeightResolution)
            {
                return string.Format(Resources.MinGeometryHeightError, MinimalGeometryHeightResolution);
            }

            if (columnName == "WindowGeometryPercent" && this.IsSizableWindowGeometry == false && this.WindowGeometryPercent < MinimalGeometryPercent)
            {
                return string.Format(Resources.MinGeometryPercentError, MinimalGeometryPercent);
            }

            return base.ValidateProperty(columnName);
        }

        private void IniWindowGeometry()
        {
            // Defaults come first so the fields of the mode not found in the string still hold
            // usable values if the user switches mode.
            this.windowGeometryWidth = 800;
            this.windowGeometryHeight = 600;
            this.windowGeometryPercent = 100;
            if (this.SettingsDelegate().WindowGeometry == null)
            {
                this.IsSizableWindowGeometry = null;
                return;
            }

            // The size pattern is not anchored, so digits, "x" and digits anywhere in the string
            // match. Assigning through the properties writes the string back at each step. For
            // "1024x768" the width setter first stores "1024x600", the height setter then stores
            // "1024x768", and setting the mode stores it once more. A digit run too long for an
            // int makes Convert.ToInt32 throw OverflowException.
            var match = Regex.Match(this.SettingsDelegate().WindowGeometry, "(?<width>[0-9]+)x(?<height>[0-9]+)");
            if (match.Success)
            {
                this.WindowGeometryWidth = Convert.ToInt32(match.Groups["width"].Value);
                this.WindowGeometryHeight = Convert.ToInt32(match.Groups["height"].Value);
                this.IsSizableWindowGeometry = true;
            }
            else
            {
                // Only a whole string of 1 to 100 followed by "%" is accepted, such as "75%".
                // Strings like "0%" or "150%", or any other text, fall to null, and that also
                // erases the stored geometry.
                match = Regex.Match(this.SettingsDelegate().WindowGeometry, @"^(?<percent>[1-9]|[1-9][0-9]|100)%$");
                if (match.Success)
                {
                    this.WindowGeometryPercent = Convert.ToInt32(match.Groups["percent"].Value);
                    this.IsSizableWindowGeometry = false;
                }
                else
                {
                    this.IsSizableWindowGeometry = null;
                }
            }
        }

        private void Initialize()
        {
            // Built anew for each instance, with texts from Resources as keys, except that the RDP
            // client names are fixed strings.
            this.autoconnectList = new Dictionary<string, string>
                {
                    { Resources.AsMarkedOnTerminal, string.Empty },
                    { Resources.Automatically, "on" },
                    { Resources.Manually, "off" }
                };
            this.citrixServerTypeList = new Dictionary<string, string>
                {
                    { Resources.AsMarkedOnTerminal, string.Empty },
                    { Resources.Separate, "server" },
                    { Resources.Farm, "farm" }
                };

            this.rdpApplicationNameList = new Dictionary<string, string>
                {
                    { Resources.AsMarkedOnTerminal, string.Empty },
                    { "FreeRDP", "freerdp" },
                    { "Rdesktop", "rdesktop" }
                };

            // Because geometry parsing writes through the properties, merely opening this page can
            // normalise or clear the stored WindowGeometry.
            this.IniWindowGeometry();
        }

        private void SetWindowGeometryPercent()
        {
            this.SettingsDelegate().WindowGeometry = string.Format("{0}%", this.WindowGeometryPercent);
        }

        private void SetWindowGeometrySize()
        {
            this.SettingsDelegate().WindowGeometry = string.Format("{0}x{1}", this.WindowGeometryWidth, this.WindowGeometryHeight);
        }

        #endregion
    }
}
