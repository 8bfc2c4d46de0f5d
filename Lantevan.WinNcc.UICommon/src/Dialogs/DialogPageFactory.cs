namespace Lantevan.WinNcc.UICommon.Dialogs
{
    using System;
    using System.Windows;
    using ViewModels;
    using ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
    using ViewModels.Dialogs;

    /// <summary>
    /// Класс для создания UI-оберток для моделей представления.
    /// </summary>
    public sealed class DialogPageFactory : IDialogPageFactory
    {
        /// <summary>
        /// Высота окна настройки тонкого клиента в пикселях.
        /// </summary>
        private const double Ig10DialogHeight = 245;

        /// <summary>
        /// Ширина окна настройки тонкого клиента в пикселях.
        /// </summary>
        private const double Ig10DialogWidth = 420;

        /// <summary>
        /// Высота окна с контролом настройки менеджера политик в пикселях.
        /// </summary>
        private const double PolicyManagerDialogHeight = 360;

        /// <summary>
        /// Ширина окна с контролом настройки менеджера политик в пикселях.
        /// </summary>
        private const double PolicyManagerDialogWidth = 660;

        /// <summary>
        /// Высота окна с контролом настройки ОКЦ МСЭ в пикселях.
        /// </summary>
        private const double TerminalDialogHeight = 725;

        /// <summary>
        /// Ширина окна с контролом настройки ОКЦ МСЭ в пикселях.
        /// </summary>
        private const double TerminalDialogWidth = 600;

        /// <summary>
        /// Создает объект представления диалогового окна для модели представления.
        /// </summary>
        /// <param name="viewModel">Модель представления.</param>
        /// <returns>Объект представления диалогового окна.</returns>
        public DialogPageViewModel FromViewModel(ViewModel viewModel)
        {
            // Handlers are chosen by exact type, so a subclass of a listed view model gets the
            // default page.
            if (viewModel == null)
            {
                throw new ArgumentNullException("viewModel");
            }

            Type viewModelType = viewModel.GetType();

            if (viewModelType == typeof(PolicyManagerAppliedTaskRegistrationViewModel))
            {
                return this.CreatePolicyManagerSettingsDialogPage(viewModel);
            }

            if (viewModelType == typeof(TerminalSettingsViewModel))
            {
                return this.CreateTerminalSettingsDialogPage(viewModel);
            }

            if (viewModelType == typeof(Ig10AppliedTaskRegistrationViewModel))
            {
                return this.CreateIg10DialogPage(viewModel);
            }

            // Default dialog window settings.
            return this.CreateDefaultDialogPage(viewModel);
        }

        /// <summary>
        /// Создание объекта страницы диалога для типового случая.
        /// </summary>
        /// <param name="viewModel">Модель представления.</param>
        /// <returns>Страница диалога с базовыми настройками.</returns>
        private DialogPageViewModel CreateDefaultDialogPage(ViewModel viewModel)
        {
            // Base template: fits to content, fixed size, no maximize button, titled by the view
            // model name.
            return new DialogPageViewModel
            {
                ContextView = viewModel,
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowMaximizeButton = false,
                DialogTitle = viewModel.Name
            };
        }

        /// <summary>
        /// Создание объекта страницы диалога для ip каналов.
        /// </summary>
        /// <param name="viewModel">Модель представления.</param>
        /// <returns>Страница диалога с настройками для ip каналов.</returns>
        private DialogPageViewModel CreateIg10DialogPage(ViewModel viewModel)
        {
            var dialogTemplate = this.CreateDefaultDialogPage(viewModel);
            // Manual sizing must be set, or SizeToContent overrides the explicit Size.
            dialogTemplate.SizeToContent = SizeToContent.Manual;
            dialogTemplate.Size = new Size(Ig10DialogWidth, Ig10DialogHeight);
            return dialogTemplate;
        }

        /// <summary>
        /// Create dialog window page for policy manager settings control.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <returns>
        /// Default dialog page with policy manager settings control customizations.
        /// </returns>
        private DialogPageViewModel CreatePolicyManagerSettingsDialogPage(ViewModel viewModel)
        {
            var dialogTemplate = this.CreateDefaultDialogPage(viewModel);
            dialogTemplate.CanResize = true;
            dialogTemplate.SizeToContent = SizeToContent.Manual;
            // The minimum size repeats the literal values of the initial size constants; keep both
            // in step so the dialog does not start smaller than its minimum.
            dialogTemplate.MinHeight = 360;
            dialogTemplate.MinWidth = 660;
            dialogTemplate.Size = new Size(PolicyManagerDialogWidth, PolicyManagerDialogHeight);
            dialogTemplate.ShowMaximizeButton = true;
            return dialogTemplate;
        }

        /// <summary>
        /// Создание объекта страницы диалога для настроек МСЭ.
        /// </summary>
        /// <param name="viewModel">Модель представления.</param>
        /// <returns>Страница диалога с настройками для ОКЦ МСЭ.</returns>
        private DialogPageViewModel CreateTerminalSettingsDialogPage(ViewModel viewModel)
        {
            var dialogTemplate = this.CreateDefaultDialogPage(viewModel);
            // Fixed 600 by 725 size with resizing still disabled, as in the default template.
            dialogTemplate.SizeToContent = SizeToContent.Manual;
            dialogTemplate.Size = new Size(TerminalDialogWidth, TerminalDialogHeight);
            return dialogTemplate;
        }
    }
}
