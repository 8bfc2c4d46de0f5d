namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using Commands;
    using Properties;

    /// <summary>
    /// Модель вида диалога, который позволяет ввести в списке ip-адрес или доменное имя DNS-сервера или сервера WINS.
    /// </summary>
    public class DnsWinsAddressDialogViewModel : ModelEditDialogViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsAddressDialogViewModel"/>.
        /// </summary>
        public DnsWinsAddressDialogViewModel()
        {
            OkCommand.ExecuteDelegate = 
                param =>
                    {
                        // The dialog stays open when the result check fails.
                        if (this.GetDialogResult())
                        {
                            this.SetDialogResut(true);
                        }
                    };

            // By default no value is reported as already present in the list.
            this.ValueInListValidator = () => true;
        }

        /// <summary>
        /// Возвращает или задает метод проверки добавляемого адреса сервера DNS и WINS на существование их в списке.
        /// </summary>
        public Func<bool> ValueInListValidator { private get; set; }

        /// <summary>
        /// Действия, выполняемые при обработке результата экранной формы.
        /// </summary>
        /// <returns>Если проверка прошла успешно - true, иначе - false.</returns>
        protected override bool GetDialogResult()
        {
            var baseResult = base.GetDialogResult();
            if (!baseResult)
            {
                return false;
            }

            // The duplicate check runs only after the base validation has passed.
            if (!this.ValueInListValidator())
            {
                this.ShowErrorMessage(Resources.EnteredIpAddressIsAlreadyInList);
                return false;
            }

            return true;
        }
    }
}
