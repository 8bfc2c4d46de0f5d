using System.Windows;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Базовый класс страницы диалога: содержимое страницы и свойства, которые читает окно диалога
    /// (видимость и текст кнопки принятия, заголовок, описание, строка состояния).
    /// </summary>
    public class DialogPage : UserControl, IDialogPage
    {
        #region DependencyProperties

        public static readonly DependencyProperty IsAcceptButtonVisibleProperty =
            DependencyProperty.Register(
                "IsAcceptButtonVisible",
                typeof(bool),
                typeof(DialogPage),
                new UIPropertyMetadata(true));

        public static readonly DependencyProperty AcceptButtonTextProperty =
            DependencyProperty.Register(
                "AcceptButtonText",
                typeof(string),
                typeof(DialogPage),
                new UIPropertyMetadata(Properties.Resources.Ok));

        #endregion

        #region Properties

        /// <summary>Видна ли кнопка принятия.</summary>
        public bool IsAcceptButtonVisible
        {
            get { return (bool)GetValue(IsAcceptButtonVisibleProperty); }
            set { SetValue(IsAcceptButtonVisibleProperty, value); }
        }

        /// <summary>Текст кнопки принятия.</summary>
        public string AcceptButtonText
        {
            get { return (string)GetValue(AcceptButtonTextProperty); }
            set { SetValue(AcceptButtonTextProperty, value); }
        }

        public bool DataReady { get; set; }

        public string Description { get; set; }

        public UserControl PageContent
        {
            get { return this; }
        }

        public string PageTitle { get; set; }

        public string StatusString { get; set; }

        public DataTemplate StatusStringTemplate { get; set; }

        #endregion

        #region Methods

        /// <summary>Загружает данные страницы. По умолчанию данных нет, и страница сразу готова.</summary>
        public virtual void LoadData()
        {
            DataReady = true;
        }

        /// <summary>Проверяет страницу перед принятием. По умолчанию ошибок нет.</summary>
        public virtual bool Validate()
        {
            return true;
        }

        #endregion
    }
}
