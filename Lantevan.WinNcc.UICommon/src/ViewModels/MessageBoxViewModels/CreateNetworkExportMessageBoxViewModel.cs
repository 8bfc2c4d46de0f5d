using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
	/// <summary>
	/// Вопрос о создании экспорта сетей
	/// </summary>
    public class CreateNetworkExportMessageBoxViewModel : ViewModel
    {
	    /// <summary>
	    /// .ctor
	    /// </summary>
        public CreateNetworkExportMessageBoxViewModel()
        {
            // This template name is how the view picks the matching DataTemplate, so it has to
            // match the resource key.
            ViewModelTemplate = "NetworkExportCreationMessageBoxTemplate";
            Message = Resources.networkExportWillBeCreatedForSelectedNetworks;
        }

	    /// <summary>
	    /// Сообщение
	    /// </summary>
        public string Message { get; set; }

		/// <summary>
		/// Следует ли отправить экспорт сетей после создания
		/// </summary>
		public bool ShouldSendNetworkExportAfterCreating { get; set; }
    }
}
