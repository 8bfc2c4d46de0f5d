using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///  Процесс отображения прогресса операции удаления доверенной сети>
    /// </summary>
    internal class RemoveTrustedNetworkOperationProgressViewModel : OperationProgressViewModel
    {
        public RemoveTrustedNetworkOperationProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Заголовок окна
        /// </summary>
        public override string WindowTitle
        {
            get
            {
              // The title of the active window is used when one exists; otherwise the fixed
              // removal title is shown.
              if (ActiveWindow == null)
                return Resources.RemovingTrustedNetwork;
              return ActiveWindow.Title;
            }
        }

        /// <summary>
        /// Формат представления текущего обрабатываемого элемента
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get { return Resources.WithNetwork; }
        }

        /// <summary>
        /// Заголовок на информационной панели
        /// </summary>
        protected override string InformationHeaderTemplate
        {
            get { return Resources.RemovingTrustedNetwork; }
        }

        /// <summary>
        /// Формат строки для текущего обрабатываемого элемента
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.RemovingTrustedNetworkInProgress; }
        }

        /// <summary>
        /// Сообщение о завершении работы операции при условии, что число не обработанных  элементов не равно нулю
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            // Used when some networks were not removed; the base class chooses between this and
            // the message for removing all selected networks.
            get { return Resources.RemovedTrustedNetwork; }
        }
       
        /// <summary>
        /// Сообщение о завершении работы операции при условии, что  все хорошо... число не обработанных  элементов равно нулю.
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.RemovedSelectedTrustedNetwork; }
        }

        /// <summary>
        /// Возвращает правильное склонение слова сеть для информации в процессе обработки операции.
        /// </summary>
        /// <param name="itemsCount">Количество элементов, к которым нужно подобрать слово.</param>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return OperationProgressViewModel.GetCorrectDeclensionOfWordNetworkForOperationHeader(itemsCount);
        }

        /// <summary>
        /// Возвращает правильное склонение слова сеть для деталей по процессу выполнения операции.
        /// </summary>
        /// <param name="itemsCount">Количество элементов, к которым нужно подобрать слово.</param>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return OperationProgressViewModel.GetCorrectDeclensionOfWordNetworkForOperationDetail(itemsCount);
        }
    }
}
