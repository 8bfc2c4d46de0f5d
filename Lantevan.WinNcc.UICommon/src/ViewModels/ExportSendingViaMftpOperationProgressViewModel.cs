namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Progress view for sending an export; the report button is shown, and each current item is
    /// displayed as its raw text with no surrounding wording.
    /// </summary>
    public class ExportSendingViaMftpOperationProgressViewModel : OperationProgressViewModel
    {
        public ExportSendingViaMftpOperationProgressViewModel(EventHandling.Common.WorkProgressChangedEventArgs args)
            : base(args)
        {
            IsReportButtonVisible = true;
        }

        /// <summary>
        /// Заголовок окна
        /// </summary>
        public override string WindowTitle
        {
            get { return Properties.Resources.SendingExport; }
        }

        /// <summary>
        /// Формат представления отправляемых файлов
        /// </summary>
        protected override string CurrentItemTemplate
        {
            // The current item is shown unchanged, so the sent file name appears as reported by
            // the operation.
            get { return "{0}"; }
        }

        /// <summary>
        /// Заголовок на информационной панели
        /// </summary>
        protected override string InformationHeaderTemplate
        {
            get { return Properties.Resources.SendingExport; }
        }

        /// <summary>
        /// Формат строки для информации о том, что производится отправка экспорта
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get { return Properties.Resources.SendingExportInProgress; }
        }

        /// <summary>
        /// Сообщение о завершении работы операции при условии, что файл не отправлен
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            // Used when the file was not sent; the base class decides between this and the
            // finished-work message.
            get { return Properties.Resources.ExportWasNotSent; }
        }

        /// <summary>
        /// Сообщение о завершении работы операции при условии, что файл успешно отправлен
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Properties.Resources.ExportWasSent; }
        }

        /// <summary>
        /// Возвращает правильное склонение слова файл для операции по отправке экспорта данных
        /// </summary>
        /// <param name="itemsCount">Количество файлов</param>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Both declension helpers reuse the shared forms of the word "file", so header and
            // detail agree for the same count.
            return OperationProgressViewModel.GetCorrectDeclensionOfWordFileForOperationHeader(itemsCount);
        }

        /// <summary>
        /// Возвращает правильное склонение слова файл для оперешн детеил
        /// </summary>
        /// <param name="itemsCount">Количество файлов</param>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return OperationProgressViewModel.GetCorrectDeclensionOfWordFileForOperationDetail(itemsCount);
        }
    }
}
