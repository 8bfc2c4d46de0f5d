using System.ComponentModel;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces
{
    /// <summary>
    /// Интерфейс ModelView для страниц мастера
    /// </summary>
    public interface IWizardPageViewModel : IViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Состояние доступности элементов управления
        /// </summary>
        bool AllowNext { get; set; }

        /// <summary>
        /// Наименование мастера
        /// </summary>
        string DialogTitle { get; set; }

        /// <summary>
        /// Признак последней страницы
        /// </summary>
        bool IsLastPage { get; }

        /// <summary>
        /// Признак того, что переход по страницам мастера вносит перманентные изменения
        /// </summary>
        bool IsPageChangesPermanent { get; set; }

        /// <summary>
        /// Следующая страница
        /// </summary>
        IWizardPageViewModel NextPage { get; set; }

        /// <summary>
        /// Страничный контекст
        /// </summary>
        object PageContext { get; set; }

        /// <summary>
        /// Иконка мастера
        /// </summary>
        ImageSource PageIcon { get; set; }

        /// <summary>
        /// Текущая страница
        /// </summary>
        string PageTitle { get; set; }

        /// <summary>
        /// Предыдущая страница
        /// </summary>
        IWizardPageViewModel PreviousPage { get; set; }

        /// <summary>
        /// Показывает или не показывает текст с описанием текущей страницы в шапке мастера
        /// </summary>
        bool ShowDescription { get; set; }

        /// <summary>
        /// Показывает или не показывает иконку мастера
        /// </summary>
        bool ShowIcon { get; set; }

        /// <summary>
        /// Действия при переходе на следующую страницу 
        /// </summary>
        void BeforeMoveToNextPage();

        /// <summary>
        /// Действия при переходе на предыдущую страницу
        /// </summary>
        void BeforeMoveToPreviousPage();

        /// <summary>
        /// Действия при загрузке страницы
        /// </summary>
        void OnPageLoaded();

        /// <summary>
        /// Проверка на корректность введённых данных
        /// </summary>
        /// <returns>Корректны?</returns>
        bool Validate();
    }
}
