using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using System;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет модель представления страницы визарда, на которой отображается статус выполнения операции импорта или выгрузки информации из локального гейтов.
	/// </summary>
	public class NetworkInteractionLoadingPageViewModel : NetworkInteractionLoadingPageBaseViewModel
	{
		#region Fields

		private readonly LoadType loadType;
		private readonly int networkNumber;

		#endregion

		#region Constructors

		/// <summary>
	    /// Инициализирует новый экземпляр класса с заданным номером сети и типом загрузки
	    /// </summary>
	    /// <param name="networkNumber">Номер сети</param>
	    /// <param name="loadType">Тип загрузки</param>
	    public NetworkInteractionLoadingPageViewModel(int networkNumber, LoadType loadType = LoadType.User)
		{
			this.networkNumber = networkNumber;
			this.loadType = loadType;

            // The first format argument is the loading text for LoadType.User and the
            // processing text for any other load type.
            DialogTitle = String.Format(Resources.NetworkInteractionOfNetwork, loadType == LoadType.User ? Resources.Loading : Resources.Processing, networkNumber);
		}

		#endregion

		/// <summary>
		/// Обрабатывает событие, возникающее после загрузки страницы визарда
		/// </summary>
		protected override void OnPageLoadedProtected()
		{
			var context = (NetworkInteractionLoadImportWizardContext)PageContext;

			// Automatic link approval is off when there is no context or the context is of another
			// type, even though the context's own default is true.
			var networkInteractionImport = new ProcessImportRequest(networkNumber, loadType)
			{
				AutoAcceptLinks = context != null
					&& context.AutomaticLinkApproval
			};

            // RequestId has to be set and registered before the call to the service, so events for
            // this request are not filtered out as belonging to another request.
            RequestId = networkInteractionImport.RequestId;
            RequestIdentifierCache.RequestIdentifiers.Add(RequestId.Value);

            ViewModel.service.ProcessImport(networkInteractionImport);
		}
	}
}
