using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Предупреждения, которые показывают несколько команд и мастеров.
    /// </summary>
    public static class CommonWarnings
    {
        /// <summary>
        /// Сообщает, что лицензионные ограничения не распределены, и предлагает распределить их.
        /// </summary>
        /// <param name="caption">Заголовок окна.</param>
        /// <param name="forTrustedNetwork">Ограничения не распределены для доверенной сети, а не для своей.</param>
        /// <returns>true, если пользователь выбрал распределение; false или null иначе.</returns>
        public static bool? ShowDistributeLicenseMessage(string caption, bool forTrustedNetwork = false)
        {
            var model = new MessageBoxViewModel
            {
                Caption = caption,
                Message = forTrustedNetwork
                    ? Resources.licenseConstraintsAreNotDistributedForGivenNetwork
                    : Resources.DistributionForNetworkIsNotSetLicense,
                YesButtonText = Resources.DistributeLicense,
                NoButtonText = Resources.cancel
            };

            return CustomMessageBox.Show(model, 400);
        }
    }
}
