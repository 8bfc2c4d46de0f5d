using System;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///  Процесс отображения прогресса операции по запросу сетевой информации>
    /// </summary>
    public class ImportProcessOperationProgressViewModel : OperationProgressViewModel
    {
        /// <summary>
        /// Progress view for processing network information; it overrides the log message building
        /// to force the percentage on progress events.
        /// </summary>
        public ImportProcessOperationProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
            IsReportButtonVisible = true;
        }

        /// <summary>
        /// Заголовок окна
        /// </summary>
        public override string WindowTitle
        {
            get { return Properties.Resources.NetworkInteractionInformation; }
        }

        /// <summary>
        /// Формат представления текущего обрабатываемого элемента
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get { return Properties.Resources.ForNetwork; }
        }

        /// <summary>
        /// Заголовок на информационной панели
        /// </summary>
        protected override string InformationHeaderTemplate
        {
            get { return Properties.Resources.processingNetworkInformation; }
        }

        /// <summary>
        /// Формат строки для текущего обрабатываемого элемента
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get { return Properties.Resources.NetworkInformationProcessing; }
        }

        /// <summary>
        /// Формат представления доп. информации о ходе выполнения операции
        /// </summary>
        protected override string ProgressDetailTemplate
        {
            get { return Properties.Resources.Remained; }
        }

        /// <summary>
        /// Сообщение о завершении работы операции при условии, что число не обработанных  элементов не равно нулю
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            get { return Properties.Resources.NetworkInformationWasProcessedFor; }
        }

        /// <summary>
        /// Сообщение о завершении работы операции при условии, что  все хорошо... число не обработанных  элементов равно нулю.
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Properties.Resources.NetworkInformationWasProcessedForSelectedNetworks; }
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
            // Unlike the header, the detail text takes its plural form from the localization
            // manager, using the trusted-network plural resource.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Properties.Resources.TrustedNetworkPlural);
        }

        protected override OperationProgressLogMessage GetLogMessageForOperationEvent(WorkProgressChangedEventArgs args)
        {
            // Every work state maps to exactly one log message; unknown states are logged as
            // errors instead of being dropped.
            switch (args.WorkState)
            {
                // операция запускется
                case WorkState.WorkStarted:
                    {
                        string starting = String.Format(Properties.Resources.StartingOperation, WindowTitle);

                        return new OperationProgressLogMessage(starting, MessageType.Information);
                    }

                // процесс работы операции
                case WorkState.ProgressChanged:
                    {
                        // BUG с всего 1 записью для отправки в Маус некорректно показывается прогресса и надо принудительно выводить процент выполнения
                        PercentageOperation = args.Percentage;

                        // и обновить заголовок
                        Notify(() => TitleWithPercent);

                        // Progress entries are always logged as Info, whatever message type the
                        // event carries.
                        return new OperationProgressLogMessage(String.Format(Properties.Resources.ProcessingNetworkInfoForNetwork, args.Message), MessageType.Information);
                    }

                // операция закончилась - либо успешно, либо с ошибками
                case WorkState.WorkCompleted:
                    {
                        // This holds the processed count: Total minus the
                        // failures. For example, Total 10 with 3 errors gives 7, so the message
                        // reads "7 of 10". If ErrorsCount exceeds Total, the unsigned subtraction
                        // wraps around.
                        uint processedCount = Total - args.ErrorsCount;

                        // The declension is chosen from the last two digits of Total, because that
                        // is all Russian plural forms depend on, for example 112 behaves like 12.
                        string templateMessage = args.ErrorsCount == 0
                          ? TemplateOfMessageAboutFinishedWork
                          : String.Format(TemplateOfMessageAboutErrorCount, processedCount, Total, GetCorrectDeclensionItemTitleForInformationHeader(OperationProgressViewModel.GetTwoLastDigitsOfNumber(Total)));
                        string message = String.Format(Properties.Resources.OperationIsFinished, templateMessage);
                        return new OperationProgressLogMessage(message, args.ErrorsCount == 0 ? MessageType.Information : MessageType.Error);
                    }

                default:
                    {
                        // неизвестное состояние
                        return new OperationProgressLogMessage(Properties.Resources.UnknownEvent, MessageType.Error);
                    }
            }
        }
    }
}
