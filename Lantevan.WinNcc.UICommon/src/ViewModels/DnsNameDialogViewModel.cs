namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using Commands;
    using Properties;

    /// <summary>
    /// Модель вида диалога, который позволяет ввести имя DNS.
    /// </summary>
    public class DnsNameDialogViewModel : ModelEditDialogViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsNameDialogViewModel"/>.
        /// </summary>
        public DnsNameDialogViewModel()
        {
            OkCommand.ExecuteDelegate = 
                param =>
                    {
                        // The dialog closes only when validation passes; on failure it stays open
                        // with the error shown.
                        if (this.GetDialogResult())
                        {
                            this.SetDialogResut(true);
                        }
                    };

            // By default every name counts as unique until the caller supplies a real check.
            this.UniquenessValidator = () => true;
        }

        /// <summary>
        /// Возвращает или задает метод проверки уникальности DNS-имени.
        /// </summary>
        public Func<bool> UniquenessValidator { private get; set; }

        /// <summary>
        /// Действия, выполняемые при обработке результата экранной формы
        /// </summary>
        /// <returns>Если проверка прошла успешно - true, иначе - false.</returns>
        protected override bool GetDialogResult()
        {
            var baseResult = base.GetDialogResult();
            if (!baseResult)
            {
                return false;
            }

            // The uniqueness check runs only after the base validation has succeeded.
            if (!this.UniquenessValidator())
            {
                this.ShowErrorMessage(Resources.EnteredDnsNameIsAlreadyExists);
                return false;
            }

            return true;
        }
    }
}
