using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления параметров сессии терминала
    /// </summary>
    public class TerminalSessionSettingsViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Ограничение на минимальное значение разрешения экрана (высота экрана)
        /// </summary>
        private const int MinimalHeightResolution = 100;

        /// <summary>
        /// Ограничение на минимальное значение разрешения экрана (ширина экрана)
        /// </summary>
        private const int MinimalWidthResolution = 100;

        /// <summary>
        /// Пользовательское разрешение экрана (высота экрана)
        /// </summary>
        private int heigthResulotion;

        /// <summary>
        /// Был ли включен пользовательский режим разрешения
        /// </summary>
        private bool isCheckedUser;

        /// <summary>
        /// Параметры сессии
        /// </summary>
        private TerminalSettings terminalSettings;

        /// <summary>
        /// Пользовательское разрешение экрана (ширина экрана)
        /// </summary>
        private int widthResulotion;

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminalSessionSettingsViewModel"/> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public TerminalSessionSettingsViewModel(IModelContext<Contracts.Dto.BaseDto> context)
            : base(context)
        {
            // The template name is the key the view layer uses to pick this page's layout.
            ViewModelTemplate = "TerminalSessionSettingsViewModelTemplate";
            isCheckedUser = false;
            // Until the stored resolution is parsed by the IsCheckedUser getter, a custom choice
            // starts at 800x600.
            heigthResulotion = 600;
            widthResulotion = 800;
            // Runs before the command is built so terminalSettings is set by the time any binding
            // reads it.
            UpdateParamsList();
            ShowUserParametersCommand = new DelegateCommand { 
                Name = Resources.UserParameters, 
                ExecuteDelegate = param =>
                                { 
                    // The command parameter has to be a TerminalSettings, because the dialog edits
                    // its TerminalParameters.
                    var t = param as TerminalSettings;
                    // The dialog works on a copy, so Cancel leaves the real settings unchanged.
                    var objectCopy = t.GetCopy();
                    var tua = new TerminalUserParametersViewModel(() =>
                                                                { 
                                                                    // The view model takes a delegate and gets the same
                                                                    // copy on every call.
                                                                    return objectCopy;
                                                                });
                    var dialogService = new DialogService();
                    var vm = new DialogPageViewModel
                                    {
                                        Size = new System.Windows.Size(610, 470), 
                                        SizeToContent = System.Windows.SizeToContent.Manual,
                                        CanResize = false, 
                                        ShowMaximizeButton = false, 
                                        ShowMinimizeButton = false,                              
                                        ContextView = tua, 
                                        DialogTitle = Resources.SessionUserParameters
                                    };
                    // ShowDialog gives a nullable bool, so a closed or cancelled dialog (false or
                    // null) writes nothing back.
                    var result = dialogService.ShowDialog(vm);
                    if (result == true)
                    {
                        // The list is replaced in place, not reassigned, so anything holding the
                        // same list sees the edited parameters.
                        t.TerminalParameters.Clear();
                        t.TerminalParameters.AddRange(objectCopy.TerminalParameters);
                    }                                    
                } 
            };
        }

        /// <summary>
        /// Пользовательское разрешение экрана (высота экрана)
        /// </summary>
        public int HeightResolution
        {
            get
            {
                return this.heigthResulotion;
            }

            set
            {
                this.heigthResulotion = value;
                // The width and height are written into the settings only while custom mode is on;
                // otherwise they are just kept for later.
                this.SetResolution();
            }
        }

        /// <summary>
        /// Коллекция возможных значений параметра "Тип соединения"
        /// </summary>
        public Dictionary<string, string> IbsVdiConnectionTypes
        {
            get
            {
                return ibsVdiConnectionTypes;
            }
        }

        /// <summary>
        /// Список параметров IBS_VDI
        /// </summary>
        public IList<TerminalSetingRecord> IbsVdiSettings { get; private set; }

        /// <summary>
        /// Выбран ли стандартное разрешение экрана
        /// </summary>
        /// <value>
        /// 	<c>true</c> если использование стандартное разрешения экрана  выбрано; иначе <c>false</c>.
        /// </value>
        public bool IsCheckedAuto
        {
            get
            {
                // "auto" is the stored marker for automatic resolution, and null is the marker for
                // the default.
                return terminalSettings.Resolution == "auto";
            }

            set
            {
                // Only true is acted on. A radio group clears the other buttons itself, and the
                // new choice's setter sets Resolution.
                if (value)
                {
                    terminalSettings.Resolution = "auto";
                }
            }
        }

        /// <summary>
        /// Выбран ли разрешение на основе DPI
        /// </summary>
        /// <value>
        /// 	<c>true</c> если использование разрешения на основе DPI выбрано; иначе <c>false</c>.
        /// </value>
        public bool IsCheckedDefault
        {
            get
            {
                // A null Resolution means the default resolution; any string other than "auto"
                // counts as custom.
                return terminalSettings.Resolution == null;
            }

            set
            {
                if (value)
                {
                    terminalSettings.Resolution = null;
                }
            }
        }

        /// <summary>
        /// Был ли включен пользовательский режим разрешения
        /// </summary>
        public bool IsCheckedUser
        {
            get
            {
                // The flag is worked out from Resolution on every read, so it follows changes made
                // by the other two radio setters.
                isCheckedUser = (terminalSettings.Resolution != null) && (terminalSettings.Resolution != "auto");
                if (isCheckedUser)
                {
                    // Parses "WIDTHxHEIGHT", for example "1024x768" gives width 1024 and height
                    // 768. If the value does not match, the last fields stay as they were.
                    var match = Regex.Match(terminalSettings.Resolution, "(?<width>[0-9]+)x(?<height>[0-9]+)");
                    if (match.Success)
                    {
                        // This reads the fields directly rather than using the setters, so reading
                        // this property never writes Resolution back.
                        widthResulotion = Convert.ToInt32(match.Groups["width"].Value);
                        heigthResulotion = Convert.ToInt32(match.Groups["height"].Value);
                    }
                }

                return isCheckedUser;
            }

            set
            {
                isCheckedUser = value;
                // When custom mode is turned on, the kept width and height are written at once,
                // for example as "800x600".
                SetResolution();
                // The size boxes are refreshed so they show the values that were just applied.
                Notify(() => WidthResolution);
                Notify(() => HeightResolution);
                Notify("IsCheckedUser");
            }
        }

        /// <summary>
        /// Список параметров в категории "Основные"
        /// </summary>
        public IList<TerminalSetingRecord> MainSettings { get; private set; }

        /// <summary>
        /// Список параметров в категории "Мультимедиа"
        /// </summary>
        public IList<TerminalSetingRecord> MediaSettings { get; private set; }

        /// <summary>
        /// Контенйер значений атрибута SessionSettingsAttribute.PropertyName для свойств, выносимых в категорию IBS_VDI
        /// </summary>
        private static readonly List<string> IbsVdiSettingsNames = new List<string> 
        {            
            "redirection_comport",
            "ibs_vdi_ms_easy_print"
        };

        /// <summary>
        /// Контенйер значений атрибута SessionSettingsAttribute.PropertyName для свойств, выносимых в категорию "Основные"
        /// </summary>
        private static readonly List<string> MainSettingsNames = new List<string> 
        {
            "webaccess",
            "dpms_mode",
            "redirection_token",
            "redirection_drive",
            "redirection_printer"
        };

        /// <summary>
        /// Контенйер значений атрибута SessionSettingsAttribute.PropertyName для свойств, выносимых в категорию "Мультимедиа"
        /// </summary>
        private static readonly List<string> MediaSettingsNames = new List<string> 
        {
            "redirection_sound",
            "multiwindow_mode"          
        };

        /// <summary>
        /// Конфигурация связей для типов соединений (вынесена для получения ключей по значениям и наоборот)
        /// </summary>
        private readonly Dictionary<string, string> ibsVdiConnectionTypes = new Dictionary<string, string>
        {
            { Resources.AsMarkedOnTerminal, string.Empty }, 
            { Resources.TerminalConnectionTypeDefault, "default" },
            { Resources.TerminalConnectionTypeModem, "modem" },
            { Resources.TerminalConnectionTypeLowSpeed, "low-speed" },
            { Resources.TerminalConnectionTypeSatellite, "satellite" },
            { Resources.TerminalConnectionTypeHighSpeed, "high-speed" },
            { Resources.TerminalConnectionTypeWan, "wan" },
            { Resources.TerminalConnectionTypeLan, "lan" }
        };

        /// <summary>
        /// Команда открытия пользовательских параметров сессии
        /// </summary>
        public DelegateCommand ShowUserParametersCommand { get; set; }

        /// <summary>
        /// Выбранное значение для параметра "Тип соединения"
        /// </summary>
        public string SelectedIbsVdiConnectionType
        {
            get
            {
                // A null stored type maps to the empty-string key, which is the "as set on
                // terminal" entry in ibsVdiConnectionTypes.
                return terminalSettings.IbsVdiConnectionType ?? string.Empty;
            }

            set
            {
                terminalSettings.IbsVdiConnectionType = value;
            }
        }

        /// <summary>
        /// Пользовательское разрешение экрана (ширина экрана)
        /// </summary>
        public int WidthResolution
        {
            get
            {
                return this.widthResulotion;
            }

            set
            {
                this.widthResulotion = value;
                this.SetResolution();
            }
        }

        /// <summary>
        /// Проверяет значение свойства на валидность.
        /// </summary>
        /// <param name="columnName">Имя свойства, которое нужно проверить.</param>
        /// <returns>Результат проверки свойства.</returns>
        protected override string ValidateProperty(string columnName)
        {
            // The minimum is checked only in custom mode, so a small kept value does not block
            // saving in auto or default mode.
            if (columnName == "WidthResolution" && this.isCheckedUser && this.WidthResolution < MinimalWidthResolution)
            {
                return String.Format(Resources.MinWidthError, MinimalWidthResolution);
            }

            if (columnName == "HeightResolution" && this.isCheckedUser && this.HeightResolution < MinimalHeightResolution)
            {
                return String.Format(Resources.MinHeightError, MinimalHeightResolution);
            }

            // Other properties fall back to the base validation.
            return base.ValidateProperty(columnName);
        }

        /// <summary>
        /// Устанавливает пользовательское разрешение экрана
        /// </summary>
        private void SetResolution()
        {
            if (this.isCheckedUser)
            {
                // The format must match the pattern the IsCheckedUser getter parses, or a custom
                // value would not load back.
                this.terminalSettings.Resolution = string.Format("{0}x{1}", this.widthResulotion, this.heigthResulotion);
            }
        }

        /// <summary>
        /// Update category settings collections.
        /// </summary>
        private void UpdateParamsList()
        {
            // The settings object is read again from the proxy, so after a context refresh
            // everything points to the current DTO.
            var settings = this.DtoProxy;
            this.terminalSettings = settings.TerminalWrapper.TerminalSettings;
            // Each list keeps the order of its names array, not the attribute order. Names with no
            // matching attribute are simply left out.
            MainSettings =
                TerminalSettings.SessionSettingsAttributes.Where(x => MainSettingsNames.Contains(x.PropertyName)).
                    OrderBy(x => MainSettingsNames.IndexOf(x.PropertyName)).Select(x => new TerminalSetingRecord(terminalSettings,x)).ToList();
            MediaSettings =
                TerminalSettings.SessionSettingsAttributes.Where(x => MediaSettingsNames.Contains(x.PropertyName)).OrderBy(
                    x => MediaSettingsNames.IndexOf(x.PropertyName)).Select(x => new TerminalSetingRecord(terminalSettings, x)).ToList();
            IbsVdiSettings =
                TerminalSettings.SessionSettingsAttributes.Where(x => IbsVdiSettingsNames.Contains(x.PropertyName))
                    .OrderBy(x => IbsVdiSettingsNames.IndexOf(x.PropertyName)).
                    Select(x => new TerminalSetingRecord(terminalSettings, x)).ToList();

            // The lists are replaced, not changed in place, so the bindings have to be told about
            // the new instances.
            Notify(() => MainSettings);
            Notify(() => MediaSettings);
            Notify(() => IbsVdiSettings);
        }

        /// <summary>
        /// Сообщение о том, что контекст изменен
        /// </summary>
        protected override void OnContextRefreshed()
        {
            // When the context is refreshed, the settings and the lists are rebuilt from the new
            // DTO.
            UpdateParamsList();
        }
    }
}
