/*
 * Base for wizard pages. It holds navigation permissions, the page's texts and icon, links to the
 * previous and next page, and a context object shared between pages. Most setters raise
 * property-changed notifications, so bound buttons and headers update while a page is shown.
 * OnPageLoaded notifies DialogTitle and then runs the OnPageLoadedProtected hook that derived
 * pages override. Validate and the BeforeMove hooks are further overrides; by default they do
 * nothing or pass.
 */
using System.Windows.Media;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards
{
    public class WizardPageViewModel : ViewModel, IWizardPageViewModel
    {
        /// <summary>
        /// Resolved from the Unity container when each page is constructed, so IDialogService must
        /// be registered before any page is created.
        /// </summary>
        protected IDialogService dialogService = ModelsFactory.Container.Resolve<IDialogService>();

        private string description;
        private string dialogTitle;
        private bool isPageChangesPermanent;
        private IWizardPageViewModel nextPage;
        private object pageContext;

        /// <summary>
        /// Back, Cancel and Next all start enabled. Derived pages turn them off, as the finish page
        /// does in its constructor.
        /// </summary>
        private bool allowBack = true;
        public bool AllowBack
        {
            get { return allowBack; }

            set
            {
                allowBack = value; 
                Notify("AllowBack");
            }
        }

        private bool allowCancel = true;
        public bool AllowCancel
        {
            get { return allowCancel; }

            set
            {
                allowCancel = value; 
                Notify("AllowCancel");
            }
        }

        private bool allowNext = true;
        public virtual bool AllowNext
        {
            get
            {
                return allowNext;
            }

            set
            {
                // Unlike the other setters, AllowNext skips the notification when the value is
                // unchanged, so repeated assignments cause no extra updates.
                if (allowNext == value)
                    return;
            

                allowNext = value; 
                Notify("AllowNext");
            }
        }

        public override string Description
        {
            get { return description; }
            set
            {
                description = value; 
                Notify("Description");
            }
        }

        public string DialogTitle
        {
            get { return dialogTitle; }
            set
            {
                dialogTitle = value; 
                Notify("DialogTitle");
            }
        }

        /// <summary>
        /// Computed rather than stored: a page with no NextPage is the last one.
        /// </summary>
        public bool IsLastPage => NextPage == null;

        public bool IsPageChangesPermanent
        {
            get { return isPageChangesPermanent; }

            set
            {
                isPageChangesPermanent = value;
                Notify("IsPageChangesPermanent");
            }
        }

        public IWizardPageViewModel NextPage
        {
            get { return nextPage; }

            set
            {
                nextPage = value;
                Notify("NextPage");
                // IsLastPage has no setter of its own, so the NextPage setter must raise its
                // change as well.
                Notify(() => IsLastPage);
            }
        }

        public object PageContext
        {
            get { return pageContext; }

            set
            {
                pageContext = value;
                Notify("PageContext");
            }
        }

        /// <summary>
        /// PageIcon, PageTitle, ShowDescription and ShowIcon raise no notifications, so changes
        /// made after the view reads them are not announced. Derived pages set them in their
        /// constructors.
        /// </summary>
        public ImageSource PageIcon { get; set; }

        public string PageTitle { get; set; }

        public IWizardPageViewModel PreviousPage { get; set; }

        public bool ShowDescription { get; set; }

        private bool showIcon = true;
        public bool ShowIcon
        {
            get { return showIcon; }

            set { showIcon = value; }
        }

        public WizardPageViewModel()
        {
            ViewModelTemplate = "EmptyTemplate";
        }

        /// <summary>
        ///     Вызывается перед переходом к следующей странице.
        /// </summary>
        public virtual void BeforeMoveToNextPage()
        {
        }

        /// <summary>
        ///     Вызывается перед переходом к предыдущей странице.
        /// </summary>
        public virtual void BeforeMoveToPreviousPage()
        {
        }

        public void OnPageLoaded()
        {
            // Re-announces DialogTitle, then hands over to the derived page's hook.
            Notify(() => DialogTitle);
            OnPageLoadedProtected();
        }

        /// <summary>
        ///     Проводит валидацию модели.
        /// </summary>
        /// <returns>
        ///     True если модель прошла валидацию, иначе False.
        /// </returns>
        public virtual bool Validate()
        {
            // Pages that do not override this always pass validation.
            return true;
        }
        
        protected virtual void OnPageLoadedProtected()
        {
        }
    }
}
