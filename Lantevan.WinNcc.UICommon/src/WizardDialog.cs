using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Media;

using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Представляет модальное диалоговое окно, которое создаётся на основе
    /// переданного <see cref="WizardViewModel"/> и отображает его содержимое.
    /// </summary>
    public class WizardDialog : DialogBase
    {
        /// <summary>
        /// Статический конструктор.
        /// </summary>
        static WizardDialog()
        {
            // Points the default style key at this type, so the theme template for WizardDialog
            // applies instead of the DialogBase one.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(WizardDialog), new FrameworkPropertyMetadata(typeof(WizardDialog)));
        }

        /// <summary>
        /// Отображает модальное окно.
        /// </summary>
        /// <returns>
        /// Возвращает <see langword="true"/> если пользователем был выбран вариант диалога окна
        /// Chancel, в противном случае, возвращает <see langword="false"/>.
        /// </returns>
        /// <param name="model">Модель представления для окна.</param>
        public new bool? ShowDialog(WizardViewModel model)
        {
            // The Id and data context must be set before ShowDialog, because bindings in the
            // template read the wizard model.
            this.Id = model.DialogId; 
            this.DataContext = model;
            this.SnapsToDevicePixels = true;

            // Owning the dialog by the active window is what makes CenterOwner work and keeps the
            // dialog above that window.
            this.Owner = GetActiveWindow();
            this.ShowInTaskbar = false;

            this.Icon = ResourceHelper.GetResource<ImageSource>(model.DialogIcon);

            this.Width = model.Size.Width;
            this.MinWidth = model.MinWidth;
            this.Height = model.Size.Height;
            this.MinHeight = model.MinHeight;

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A resize grip is shown only when the model allows resizing.
            this.ResizeMode = model.CanResize ? ResizeMode.CanResizeWithGrip : ResizeMode.NoResize;
            // The automation id comes from the model hash, so UI automation can find each wizard
            // by a stable id.
            AutomationProperties.SetAutomationId(this, model.GetHash());

            // The Help command opens the topic of the page shown when it runs; if there is no page
            // or the topic is blank, nothing happens.
            this.CommandBindings.Add(
                new CommandBinding(
                    ApplicationCommands.Help,
                    (sender, args) =>
                    {
                        var currentPage = model.CurrentPage;

                        if (currentPage != null && !string.IsNullOrWhiteSpace(currentPage.HelpTopicIdentifier))
                        {
                            ShowHelpCommandBase.ShowHelp(
                                HelpNavigator.Topic, currentPage.HelpTopicIdentifier, 0);
                        }
                    }));

            // This call blocks until the dialog closes and returns its DialogResult.
            return base.ShowDialog();
        }

        /// <summary>
        /// Вызывает событие <see cref="E:System.Windows.Window.Closing" />.
        /// </summary>
        /// <param name="e"><see cref="T:System.ComponentModel.CancelEventArgs" />, который содержит данные события.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Alt+F4 is refused so the wizard can only be closed through its own buttons; a close
            // from any other path still goes to the base handler.
            if ((Keyboard.IsKeyDown(Key.RightAlt) || Keyboard.IsKeyDown(Key.LeftAlt)) &&
                Keyboard.IsKeyDown(Key.F4))
            {
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }
    }
}
