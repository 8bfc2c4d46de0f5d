/*
 * Hosts a chain of wizard pages in a dialog and moves between them with Back, Next and Cancel
 * commands. Pages form a linked list: Next links the next page back to the current one before
 * switching, and Back follows that link. Each time CurrentPage changes, the wizard subscribes
 * weakly to the page's PropertyChanged and passes the page its DialogId and context. A
 * wizard-level Context takes priority; otherwise the page takes the previous page's context, so
 * consecutive pages share one object. On a page without a NextPage, Next closes the dialog with
 * true, and Cancel always closes it with false.
 */
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces;
using Unity;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards
{
    /// <summary>
    /// Модель представления для мастера
    /// </summary>
    public class WizardViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Контекст мастера
        /// </summary>
        private object context;

        /// <summary>
        /// Текущая страница
        /// </summary>
        private IWizardPageViewModel currentPage;

        /// <summary>
        /// Служба диалогов
        /// </summary>
        private readonly IDialogService dialogService = ModelsFactory.Container.Resolve<IDialogService>();

        /// <summary>
        /// Значение, указывающее видим ли элемент, который возвращает на предыдущую страницу
        /// </summary>
        private bool isBackButtonVisible;

        /// <summary>
        /// Команда "Назад"
        /// </summary>
        private readonly DelegateCommand backCommand = new DelegateCommand();

        /// <summary>
        /// Команда "Отмена"
        /// </summary>
        private readonly DelegateCommand cancelCommand = new DelegateCommand();

        /// <summary>
        /// Команда перехода к следующей странице
        /// </summary>
        private readonly DelegateCommand nextCommand = new DelegateCommand();

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="firstPage">Первая страница мастера</param>
        public WizardViewModel(IWizardPageViewModel firstPage)
            : base()
        {
            this.MinHeight = 550;
            this.MinWidth = 740;
            // The dialog opens at its minimum size, 740 by 550.
            this.Size = new Size(this.MinWidth, this.MinHeight);
            this.CanResize = true;
            // The page must be set before DialogTitle, which is read from it. Context is still
            // null here, so the page receives only DialogId.
            this.CurrentPage = firstPage;
            this.ShowCloseButton = false;
            this.DialogTitle = this.CurrentPage.DialogTitle;
            this.IsBackButtonVisible = true;
            // The command delegates read CurrentPage, so they are wired after the first page is
            // set.
            this.InitializeCommands();
        }

        /// <summary>
        /// Команда "Назад"
        /// </summary>
        public DelegateCommand BackCommand
        {
            get { return this.backCommand; }
        }

        /// <summary>
        /// Команда "Отмена"
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get { return this.cancelCommand; }
        }

        /// <summary>
        /// Контекст мастера
        /// </summary>
        public object Context
        {
            get
            {
                return this.context;
            }

            set
            {
                this.context = value;
                // Setting Context passes it to the current page immediately, not only on the next
                // page change.
                this.UpdatePageContext();
            }
        }

        /// <summary>
        /// Текущая страница
        /// </summary>
        public IWizardPageViewModel CurrentPage
        {
            get
            {
                return this.currentPage;
            }

            private set
            {
                this.currentPage = value;
                // The subscription is weak, so the page holds no strong reference to the wizard.
                // The empty property name means every property change arrives through
                // ReceiveWeakEvent.
                PropertyChangedEventManager.AddListener(this.currentPage, this, string.Empty);

                this.UpdatePageContext();
                this.Notify("CurrentPage");
            }
        }

        /// <summary>
        /// Значение, указывающее видим ли элемент, который возвращает на предыдущую страницу
        /// </summary>
        public bool IsBackButtonVisible
        {
            get { return this.isBackButtonVisible; }
            set
            {
                this.isBackButtonVisible = value;
                this.Notify("IsBackButtonVisible");
            }
        }

        /// <summary>
        /// Команда перехода к следующей странице
        /// </summary>
        public DelegateCommand NextCommand
        {
            get { return this.nextCommand; }
        }

        /// <summary>
        /// Получатель события, созданного слабым источником
        /// </summary>
        /// <param name="managerType">Тип получателя события</param>
        /// <param name="sender">Источник события</param>
        /// <param name="e">Аргументы события</param>
        /// <returns>Возвращает значение true, если был обработан, в противном случае — false</returns>
        public override bool ReceiveWeakEvent(System.Type managerType, object sender, System.EventArgs e)
        {
            // Property changes from pages are routed to OnPropertyChanged, and the base handler
            // still runs for every event.
            if (managerType == typeof(PropertyChangedEventManager))
            {
                this.OnPropertyChanged(this, e as PropertyChangedEventArgs);
            }

            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        /// <summary>
        /// Инициализация комманд
        /// </summary>
        private void InitializeCommands()
        {
            this.backCommand.ExecuteDelegate = o =>
                {
                    // The page leaving gets its hook first. Then the previous page becomes
                    // current, which reapplies its context through the setter, and finally that
                    // page is told it has loaded.
                    this.CurrentPage.BeforeMoveToPreviousPage();
                    this.CurrentPage = this.CurrentPage.PreviousPage;
                    this.CurrentPage.OnPageLoaded();
                };

            this.nextCommand.ExecuteDelegate = o =>
                {
                    // A page that fails validation keeps the user on it and nothing else runs.
                    if (!this.CurrentPage.Validate())
                    {
                        return;
                    }

                    if (this.CurrentPage.NextPage != null)
                    {
                        // The hook runs while the page is still current, so it can write its
                        // choices into the shared context before the next page loads and reads
                        // them.
                        this.CurrentPage.BeforeMoveToNextPage();
                        // The back link is recorded at this point, so Back retraces the exact path
                        // taken through the pages.
                        this.CurrentPage.NextPage.PreviousPage = this.CurrentPage;
                        this.CurrentPage = this.CurrentPage.NextPage;                       
                        this.UpdatePageContext();
                        // OnPageLoaded runs only after the page has its context. For example, the
                        // node page reads SelectedSoftwareUpdate here.
                        this.CurrentPage.OnPageLoaded();
                    }
                    else
                    {
                        // With no NextPage, Next finishes the wizard.
                        this.dialogService.SetDialogResultForWindow(this.DialogId, true);
                    }
                };

            this.cancelCommand.ExecuteDelegate = o => this.dialogService.SetDialogResultForWindow(this.DialogId, false);

            this.nextCommand.CanExecuteDelegate =
                o =>
                    {
                        // Next is enabled only when AllowNext is true and HasError is false. For
                        // example, AllowNext true with HasError true disables it. Some pages
                        // recompute AllowNext when it is read here.
                        return !(!this.CurrentPage.AllowNext || this.CurrentPage.HasError);
                    };
            this.backCommand.CanExecuteDelegate =
                o1 =>
                    {
                        // Back is disabled on the first page, or on any page without a recorded
                        // previous page.
                        return (this.CurrentPage.PreviousPage != null);
                    };
        }

        /// <summary>
        /// Действия при изменении свойства
        /// </summary>
        /// <param name="sender">Источник события изменения свойства</param>
        /// <param name="e">Аргументы изменяемого свойства</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to these properties alter whether a command can run, so each one triggers a
            // command re-query.
            var propertyNames = new[] { "AllowNext", "HasError", "AllowCancel", "AllowBack" };
            if (e.PropertyName == "NextPage")
            {
                // The predicate is reassigned with the same rule whenever a page reports a
                // NextPage change.
                this.nextCommand.CanExecuteDelegate =
                    o => !(!this.CurrentPage.AllowNext || this.CurrentPage.HasError);
            }

            // A blank page title never overwrites the dialog title.
            if (e.PropertyName == "DialogTitle" && !string.IsNullOrWhiteSpace(this.CurrentPage.DialogTitle))
            {
                this.DialogTitle = this.CurrentPage.DialogTitle;
            }

            if (propertyNames.Contains(e.PropertyName))
            {
                // InvalidateRequerySuggested makes WPF re-evaluate CanExecute, so the buttons
                // follow new AllowNext or HasError values.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Обновление актуальных данных страницы
        /// </summary>
        private void UpdatePageContext()
        {
            // This can run from the Context setter before any page is set.
            if (this.CurrentPage == null)
            {
                return;
            }

            this.CurrentPage.DialogId = this.DialogId;

            if (this.Context != null)
            {
                // A wizard-level context goes to every page, and the return skips inheriting from
                // the previous page.
                this.CurrentPage.PageContext = this.Context;
                return;
            }

            if (this.CurrentPage.PreviousPage != null && this.CurrentPage.PreviousPage.PageContext != null)
            {
                // Without a wizard-level context, the page takes over the previous page's context
                // and replaces its own. A first page, or a previous page with no context, leaves
                // it unchanged.
                this.CurrentPage.PageContext = this.CurrentPage.PreviousPage.PageContext;
            }
        }
    }
}
