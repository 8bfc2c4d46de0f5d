/*
 * Saves and restores a dialog's window state, position and size in an XML settings file named
 * after the view model's DialogIdentifier. LoadWindowSettings applies stored values only when a
 * settings object is returned, and SaveWindowSettings writes the dialog's current values.
 */
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon
{
    public class DialogSettings
    {
        private readonly IDialog dialog;

        private readonly string fileName;

        public DialogSettings(DialogPageViewModel model, IDialog dialog)
        {
            this.dialog = dialog;
            // The file name is null when DialogIdentifier is blank; otherwise it is, for example,
            // "Search.xml" for the identifier "Search".
            this.fileName = string.IsNullOrWhiteSpace(model.DialogIdentifier) ? null : string.Format("{0}.xml", model.DialogIdentifier);
        }

        public void LoadWindowSettings()
        {
            WindowSettings windowSettings = ApplicationSettingsHelper.LoadSettings<WindowSettings>(this.fileName);

            if (windowSettings != null)
            {
                this.ApplySettings(windowSettings);
            }
        }

        public void SaveWindowSettings()
        {
            ApplicationSettingsHelper.SaveSettings(this.GetSettings(), this.fileName);
        }

        private void ApplySettings(WindowSettings windowSettings)
        {
            // The state is applied first. Bounds are applied only when the restored state is not
            // Maximized, so a maximized dialog keeps its current bounds.
            this.dialog.WindowState = windowSettings.State;

            if (this.dialog.WindowState != System.Windows.WindowState.Maximized)
            {
                this.dialog.Top = windowSettings.Top;
                this.dialog.Left = windowSettings.Left;
                this.dialog.Width = windowSettings.Width;
                this.dialog.Height = windowSettings.Height;
            }
        }

        private WindowSettings GetSettings()
        {
            // For a maximized dialog only State is filled in, and Top, Left, Width and Height keep
            // their default values.
            var settings = new WindowSettings { State = this.dialog.WindowState };

            if (settings.State != System.Windows.WindowState.Maximized)
            {
                settings.Top = this.dialog.Top;
                settings.Left = this.dialog.Left;
                settings.Width = this.dialog.Width;
                settings.Height = this.dialog.Height;
                settings.State = this.dialog.WindowState;
            }

            return settings;
        }
    }
}
