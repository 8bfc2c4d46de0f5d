/*
 * Builds and coordinates the settings pages. On construction it loads the sections through a
 * SettingsManager and then scans this assembly for types carrying SettingsPropertiesAttribute,
 * creating one child view model for each loaded section whose type is registered. Later calls
 * reload, validate, check for changes or save across those children. Before a save the user can
 * confirm or revert password changes in the security section, and a completed save operation
 * reloads that section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels.Settings;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class SettingsManagerViewModel : BaseViewModel<SettingsManager>
    {
        /// <summary>
        /// Менеджер настроек.
        /// </summary>
        private readonly SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");
        
        public SettingsManagerViewModel() : base(new ModelContextBase<SettingsManager>(null))
        {
            // The settings are loaded before InitializeSettings because the children are created
            // from manager.Settings.
            ViewModelTemplate = "GlobalSettingsPresenterTemplate";

            //получение настроек с сервера
            LoadSettings();

            //создание и инициализация моделей настроек
            InitializeSettings();
        }

        /// <summary>
        /// Возвращает список ошибок введенных настроек программы.
        /// </summary>
        public override IEnumerable<string> GetValidationErrors()
        {
            // Concatenates the errors from every settings child; an empty list means every page is
            // valid.
            List<string> errors = Children.OfType<SettingsViewModel>().SelectMany(x => x.GetValidationErrors()).ToList();
            return errors;
        }

        /// <summary>
        /// Проверяет, отличаются ли текущие настройки от настроек, полученных с сервера.
        /// </summary>
        /// <returns>Возвращает true, если настройки отличаются.</returns>
        public bool CheckIsDirty()
        {
            // True as soon as any settings page has an unsaved change.
            return Children.OfType<SettingsViewModel>().Any(view => view.Settings.IsDirty);
        }

        /// <summary>
        /// Загружает настройки с сервера.
        /// </summary>
        public void LoadSettings()
        {
            // Reloads all sections, then the loop below brings each existing page up to date and
            // marks it unchanged.
            manager.LoadSettings();

            //обновление моделей настроек
            foreach (SettingsViewModel viewModel in Children.OfType<SettingsViewModel>())
            {
                viewModel.Refresh();
                // Cleared after Refresh, so the page counts as unchanged whatever Refresh did to
                // the flag.
                viewModel.Settings.IsDirty = false;
            }
        }

        /// <summary>
        /// Сохраняет настройки на сервер.
        /// </summary>
        public void SaveSettings()
        {
            // Runs first, so a declined password change is reverted before the sections are sent.
            NotifyOnPasswordSettingsChanged();
            // сохранение измененных настроек на сервере
            foreach (var viewModel in Children.OfType<SettingsViewModel>().Where(x => x.Settings.IsDirty))
            {
                // Only dirty sections are sent; unchanged ones cause no save call.
                manager.SaveSettings(viewModel.Settings);
            }

            foreach (SettingsViewModel viewModel in Children.OfType<SettingsViewModel>())
            {
                // Every flag is cleared after the loop, including on pages that were not saved.
                viewModel.Settings.IsDirty = false;
            }
        }

        /// <summary>
        /// Обработчик uievent, который вызывает сервер после того как значения настроек обновлены/
        /// Обновляет состояние настроек из <see cref="SettingsManager"/>
        /// </summary>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Reacts only to the completion of a settings save; other operations and intermediate
            // progress are ignored.
            if (args.OperationType == LongRunningOperationType.SaveSettings && args.WorkState == WorkState.WorkCompleted)
            {
                SecuritySettingViewModel securityModel = Children.OfType<SecuritySettingViewModel>().FirstOrDefault();
                if (securityModel != null)
                {
                    // Only the Security section is reloaded and only its page refreshed; nothing
                    // happens when no security page exists.
                    manager.LoadSettings(SettingsType.Security);
                    securityModel.Refresh();
                }
            }
        }

        /// <summary>
        /// Считывает атрибуты типов настроек, находит соответствия со считанными настройками с сервера
        /// и заполняет инфомрацией из атрибутов модели настроек <see cref="SettingsViewModel"/>.
        /// </summary>
        private void InitializeSettings()
        {
            // все типы-наследники SettingsViewModel из текущей сборки
            Dictionary<SettingsType, ViewModelDescription<Type, SettingsPropertiesAttribute>> models = Assembly.GetAssembly(
                typeof(SettingsViewModel)).GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(SettingsPropertiesAttribute), false).Any())
                .ToDictionary(k => k.GetCustomAttributes(typeof(SettingsPropertiesAttribute), false).OfType<SettingsPropertiesAttribute>().First().SettingsType, 
                              v => new ViewModelDescription<Type, SettingsPropertiesAttribute>(v,  v.GetCustomAttributes(typeof(SettingsPropertiesAttribute), false).OfType<SettingsPropertiesAttribute>().First()));
            
            //формирование списка настроечных моделей 
            foreach (SettingsSection section in manager.Settings)
            {
                // The models dictionary maps each SettingsType to the first attribute on its type,
                // and two types declaring the same SettingsType make ToDictionary throw. Sections
                // with no registered type get no page.
                if (models.ContainsKey(section.SettingsType))
                {
                    ViewModelDescription<Type, SettingsPropertiesAttribute> model = models[section.SettingsType];
                    // The type needs a public constructor taking a SettingsType, which receives
                    // the section's type.
                    var viewModel = Activator.CreateInstance(model.ViewModel, section.SettingsType) as SettingsViewModel;
                    viewModel.GroupName = model.Attribute.GroupName;
                    viewModel.Name = model.Attribute.DisplayName;
                    viewModel.ViewModelTemplate = model.Attribute.TemplateName;
                    viewModel.Description = model.Attribute.Description;
                    viewModel.DisplayIndex = model.Attribute.DisplayIndex;
                    AddChildView(viewModel);
                }
            }
        }

        private void NotifyOnPasswordSettingsChanged()
        {
            // Returns without prompting when there is no security page or it has no unsaved
            // change.
            var viewModel = Children.OfType<SettingsViewModel>().FirstOrDefault(x => x.SettingsType == SettingsType.Security);
            if (viewModel == null)
            {
                return;
            }

            if (!viewModel.Settings.IsDirty)
            {
                return;
            }
            
            var currentSettings = (SecuritySettingsSection) viewModel.Settings;
            var initialSettings = (SecuritySettingsSection)viewModel.InitialSettings;

            if (currentSettings.IsPasswordSettingsChanged(initialSettings))
            {
                var message = new MessageBoxViewModel
                {
                    YesButtonText = Properties.Resources.YesUse,
                    Message = Properties.Resources.ApplyChangeSecuritySettingsForAllNodesInNetwork
                };

                var result = CustomMessageBox.Show(message, 400);
                // A closed dialog (null) counts as a refusal, like an explicit No; either way the
                // password settings are reset to their initial values.
                if (result == null || result == false)
                {
                    currentSettings.ResetPasswordSettings(initialSettings);
                }
            }
        }
    }
}
