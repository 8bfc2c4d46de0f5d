/*
 * Dialog page that opens an edit on the main element's binding group once loaded. Its Validate
 * override reports whether main has WPF validation errors, showing an error's text in a message
 * box if so.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    public partial class ObjectModelPresenter : DialogPage    {

        public ObjectModelPresenter()
        {
            InitializeComponent();
            Loaded += delegate
            {
                main.BindingGroup.BeginEdit();
            };
        }
        /// <summary>
        /// Переопределенный метод DialogPage.Validate. Валидируем вьюху.
        /// </summary>
        public override bool Validate()
        {
            bool noErrors = !Validation.GetHasError(main);
            // Only the first of main's errors is shown, even when several exist.
            if (!noErrors)
                CustomMessageBox.Show(
                    Validation.GetErrors(main)[0].ErrorContent.ToString(), 
                    Properties.Resources.ValidationError
                );
            return noErrors;
        }

    }
}
