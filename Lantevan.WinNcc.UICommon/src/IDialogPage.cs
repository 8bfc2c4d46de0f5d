/*
 * Describes one dialog page: its title, description, status text with its template, and a
 * DataReady flag. PageContent supplies the page's UserControl. LoadData and Validate are the
 * page's two operations.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon
{
    public interface IDialogPage
    {
        #region Properties

        bool DataReady
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Only a getter: the page supplies its own UserControl, unlike the settable text
        /// properties.
        /// </summary>
        UserControl PageContent
        {
            get;
        }

        string PageTitle
        {
            get;
            set;
        }

        // ReSharper disable once InconsistentNaming
        string StatusString
        {
            get;
            set;
        }

        // ReSharper disable once InconsistentNaming
        DataTemplate StatusStringTemplate
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        void LoadData();
        /// <summary>
        /// Returns a bool, giving the caller a yes or no answer for the page.
        /// </summary>
        bool Validate();

        #endregion Methods

        
    }
}
