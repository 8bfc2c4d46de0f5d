using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication
{
    /// <summary>
    /// Представление прогресса загрузки ПО для обновлений
    /// </summary>
    public class UploadAppProgressViewModel : OperationProgressViewModel
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="args">Аргументы события прогресса выполнения</param>
        public UploadAppProgressViewModel(WorkProgressChangedEventArgs args)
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
                return Resources.LoadingSoftwareUpdate;
            }
        }

        /// <summary>
        /// Шаблон названия текущего обрабатываемого объекта
        /// </summary>
        protected override string CurrentItemTemplate
        {
            get
            {
                return Resources.For;
            }
        }

        /// <summary>
        /// Заголовок шаблона для информации о процессе выполнения операции
        /// </summary>
        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.LoadingSoftwareUpdate2;
            }
        }

        /// <summary>
        /// Начальное значение текущего обрабатываемого объекта
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.WaitLoadingSoftwareUpdateFileIsProcessing;
            }
        }

        /// <summary>
        /// Шаблон сообщения об ошибках
        /// </summary>
        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                // An empty template means no error-count message is shown for the upload.
                return string.Empty;
            }
        }

        /// <summary>
        /// Шаблон текста сообщения об окончании работы
        /// </summary>
        protected override string TemplateOfMessageAboutFinishedWork
        {
            // An empty template means no finish message is shown for the upload.
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Склонение слова "файл" для текста в заголовке шаблона для сообщения о процессе выполнения операции
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        /// <returns>Соответствующее окончание</returns>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // An empty result means no word form is added to the information header.
            return string.Empty;
        }

        /// <summary>
        /// Склонение слова "файл" для текста шаблона для сообщения о процессе выполнения операции
        /// </summary>
        /// <param name="itemsCount">Количество элементов</param>
        /// <returns>Соответствующее окончание</returns>
        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordFileForOperationDetail(itemsCount);
        }

        /// <summary>
        /// Установить свойства выполнения процесса
        /// </summary>
        /// <param name="args">Аргументы события прогресса выполнения</param>
        protected override void SetProgressChangedProperties(WorkProgressChangedEventArgs args)
        {
            // While bytes are still arriving, progress is shown in whole KiB. For example,
            // CurrentIndex 3000 and Total 10240 display as 2 of 10. Once CurrentIndex reaches
            // Total, only the database save remains, so the byte counter is replaced by a waiting
            // message.
            if (this.Total > this.CurrentIndex)
            {
                this.ProgressDetails = string.Format(Resources.LoadedNumberOfNumberKb, this.CurrentIndex / 1024, this.Total / 1024);
            }
            else
            {                
                this.ProgressDetails = string.Empty;
                this.CurrentItem = Resources.WaitSavingOfFileInDatabaseIsProcessing;
            }
        }
    }
}
