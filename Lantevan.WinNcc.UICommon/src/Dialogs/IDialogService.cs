using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using System;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Dialogs
{
    /// <summary>
    /// Сервис диалоговых окон
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Закрытие активного диалога-мастера
        /// </summary>
        void CloseActiveWizard();

        /// <summary>
        /// Создает новое диалоговое окно
        /// </summary>
        /// <param name="model">Модель, по которой строится диалоговое окно</param>
        /// <returns>Новое диалоговое окно</returns>
        IDialog CreateDialog(DialogPageViewModel model);

        /// <summary>
        /// Поиск окна по идентификатору модели
        /// </summary>
        /// <param name="windowCookie">Cookie окна/модели</param>
        /// <returns></returns>
        IDialog FindWindow(string windowCookie);

        /// <summary>
        /// Получить Window, которое является активным в данный момент.
        /// </summary>
        /// <returns></returns>
        Window GetActiveWindow();

        /// <summary>
        /// Устанавливает результат окна
        /// </summary>
        /// <param name="windowId">Идентификатора окна</param>
        /// <param name="dialogResult">Результат окна</param>
        void SetDialogResultForWindow(Guid windowId, bool? dialogResult);

        /// <summary>
        /// Отображение диалоговго окна, построенного по переданной модели
        /// </summary>
        /// <param name="model">Модель, по которой строится диалоговое окно</param>
        /// <returns></returns>
        bool? ShowDialog(DialogPageViewModel model);

        /// <summary>
        /// Отображение диалоговго окна, построенного по переданной модели
        /// </summary>
        /// <param name="model">Модель, по которой строится диалоговое окно</param>
        /// <returns></returns>
        bool? ShowDialog(IViewModel model);

        /// <summary>
        /// Показывает диалоговое окно с сообщением и заголовком.
        /// </summary>
        /// <param name="message">Сообщение, которое должно быть отображено в диалоговом окне.</param>
        /// <param name="caption">Заголовок диалогового окна.</param>
        /// <param name="buttons">Одно из  значений кнопок.</param>
        /// <returns></returns>
        bool? ShowMessageBox(string message, string caption, MessageBoxButton buttons = MessageBoxButton.OK);

        /// <summary>
        /// Отображение неблокирующего диалогового окна, построенного по переданной модели
        /// </summary>
        /// <param name="model">Модель, по которой строится диалоговое окно</param>
        void ShowWindow(DialogPageViewModel model);

        /// <summary>
        /// Отображение неблокирующего диалогового окна, построенного по переданной модели
        /// </summary>
        /// <param name="model">Модель, по которой строится диалоговое окно</param>
        /// <param name="windowCookie">Cookie окна/модели</param>
        void ShowWindow(IViewModel model, string windowCookie);

        /// <summary>
        /// Отображение диалога-мастера, построенного по переданной модели
        /// </summary>
        /// <param name="model">Модель, по которой строится диалог</param>
        /// <returns></returns> 
        bool? ShowWizard(WizardViewModel model);
    }
}
