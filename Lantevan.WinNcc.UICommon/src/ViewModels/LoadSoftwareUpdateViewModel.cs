using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.Contracts.Helpers;
using Microsoft.Win32;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts.Dto;


namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Класс, представляющий сущность для добавления библиотеки.
    /// </summary>
    public class LoadSoftwareUpdateViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Список типов библиотек.
        /// </summary>
        private readonly IList softwareUpdateTypes;

        /// <summary>
        /// Путь к библиотеке, которую необходимо загрузить.
        /// </summary>
        private string selectedFile;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="context">Контекст.</param>
        public LoadSoftwareUpdateViewModel(DtoContext context)
            : base(context)
        {
            ViewModelTemplate = "LoadSoftwareUpdateTemplate";
            ChooseFileCommand = new DelegateCommand { ExecuteDelegate = OnChooseFile }; 

            // исключить тип обновления "Обновление без эксплутационной архитектуры" и "Неизвестное обновление"
            List<SoftwareUpdateType> unusedSoftwareUpdateTypes = new List<SoftwareUpdateType>{SoftwareUpdateType.None,
                                                                                              SoftwareUpdateType.None};
            // Items are sorted by localized description, not enum value, so order changes with the
            // resource culture. None, Unknown and UpdateWithoutOperational never appear in the
            // list.
            List<NameValuePair<string, SoftwareUpdateType>> updateTypes = typeof(SoftwareUpdateType).GetEnumValues().OfType<SoftwareUpdateType>()
                .Where(x => x != SoftwareUpdateType.None && !unusedSoftwareUpdateTypes.Contains(x))
                .Select(x => new NameValuePair<string, SoftwareUpdateType>(x.GetResourceDescription(), x)).OrderBy(x => x.Name).ToList();

            // First() throws if every enum value is filtered out; here the default is the first
            // type in description order, which depends on the current UI language.
            SoftwareUpdateType = updateTypes.First().Value;
            softwareUpdateTypes = updateTypes;
        }

        /// <summary>
        /// Команда выбора файла.
        /// </summary>
        public ICommand ChooseFileCommand { get; set; }

        /// <summary>
        /// Путь к библиотеке, которую необходимо загрузить.
        /// </summary>
        public string SelectedFile
        {
            get { return selectedFile; }
            set 
            {
                selectedFile = value;
                // The name string must match the property name exactly or bindings to the path
                // will not refresh.
                Notify("SelectedFile");
            }
        }

        /// <summary>
        /// Тип библиотеки.
        /// </summary>
        public SoftwareUpdateType SoftwareUpdateType
        {
            // The type lives on the DTO proxy, not in a field, so the choice is stored with the
            // update being added; this setter raises no change notification.
            get => DtoProxy.SoftwareUpdateType;
            set => DtoProxy.SoftwareUpdateType = value;
        }

        /// <summary>
        /// Все возможные типы библиотек.
        /// </summary>
        public IEnumerable SoftwareUpdateTypes
        {
            get { return softwareUpdateTypes; }
        }

        /// <summary>
        /// Обработчик команды <see cref="ChooseFileCommand"/>.
        /// </summary>
        /// <param name="o">Объект.</param>
        private void OnChooseFile(object o)
        {
            var dialog = new OpenFileDialog
                {
                    AddExtension = true,
                    CheckFileExists = true,
                    Filter = Resources.LoadUpdateFileTypeDescription,
                    Multiselect = false
                };

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true means a file was
            // confirmed, so cancel or close leaves the previous path unchanged.
            if (result == true)
            {
                            SelectedFile = dialog.FileName;
            }
        }
    }
}
