using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    /// <summary>
    /// Представляет модель представления страницы визарда, на которой отображается статус выполнения операции первоначального импорта информации из локального гейтов.
    /// </summary>
    public class NetworkInteractionLoadingSetInitialPageViewModel : NetworkInteractionLoadingPageBaseViewModel
    {
        #region Properties

        /// <summary>
        /// Возвращает объект визарда
        /// </summary>
        public NetworkInteractionWizardContextBase ObjectModel
        {
            get { return (NetworkInteractionWizardContextBase)PageContext; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Обрабатывает событие, возникающее после загрузки страницы визарда
        /// </summary>
        protected override void OnPageLoadedProtected()
        {
            // Number and OwnGateCoordinatorId are read with .Value, so both must be filled in on
            // earlier pages; a null value throws InvalidOperationException here.
            var networkInteractionImport = new ProcessInitialImportRequest(
                    ObjectModel.Number.Value,
                    ObjectModel.Name,
                    ObjectModel.Description,
                    ObjectModel.OwnGateCoordinatorId.Value,
                    ViewModel.service.SessionId);

           // Set before the service call so the base class handlers accept the progress events
           // that follow.
           RequestId = networkInteractionImport.RequestId;
           RequestIdentifierCache.RequestIdentifiers.Add(RequestId.Value);

           ViewModel.service.ProcessInitialImport(networkInteractionImport);
        }

        #endregion
    }
}
