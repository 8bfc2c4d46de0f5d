/*
 * Bindable view model for one selectable option with a caption, rendered through the
 * SelectDetailsTemplate.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class SelectDetailsViewModel : ViewModel
    {
        private bool isSelectedOption;
        private string text;

        public SelectDetailsViewModel()
            : base()
        {
            ViewModelTemplate = "SelectDetailsTemplate";
        }

        /// <summary>
        /// Свойство AutomationId на UI объекте, к которому привязано свойство Text данного класса.
        /// Используется тестами.
        /// </summary>
        public string AutomationId { get; set; }

        public bool IsSelectedOption
        {
            get
            {
                return this.isSelectedOption;
            }

            set
            {
                this.isSelectedOption = value;
                // The value is stored before notifying, so bindings read the new selection state.
                Notify("IsSelectedOption");
            }
        }

        public string Text
        {
            get
            {
                return this.text;
            }

            set
            {
                this.text = value;
                // Same pattern as IsSelectedOption: store the text, then notify so bound controls
                // update.
                Notify("Text");
            }
        }
    }
}
