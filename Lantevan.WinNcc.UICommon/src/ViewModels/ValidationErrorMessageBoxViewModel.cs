/*
 * Shows a validation failure as a message box with only a close (Yes) button and its own caption,
 * message and template, and carries the error strings for that template.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ValidationErrorMessageBoxViewModel : MessageBoxViewModel
    {
        #region fields

        private readonly List<string> errors;

        #endregion

        #region ctor
        public ValidationErrorMessageBoxViewModel()
            : this(new List<string>())
        {
        }

        /// <summary>
        /// The passed list is stored as given and returned by Errors; the parameterless constructor
        /// supplies an empty one.
        /// </summary>
        public ValidationErrorMessageBoxViewModel(List<string> errors)
        {
            this.errors = errors;
            IsCancelButtonVisible = false;
            IsNoButtonVisible = false;
            IsYesButtonVisible = true;
            YesButtonText = Properties.Resources.close;
            Caption = Properties.Resources.ValidationError;
            ViewModelTemplate = "ValidationErrorMessageBoxTemplate";
            Message = Properties.Resources.ErrorOccuredWhileValidating;
        }

        public List<string> Errors
        {
            get { return this.errors; }
        }
        #endregion
    }
}
