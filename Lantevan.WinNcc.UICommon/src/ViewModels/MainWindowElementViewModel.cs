using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// ViewModel для MainWindowElementControl
    /// </summary>
    public class MainWindowElementViewModel:DtoObjectViewModel
    {
        /// <summary>
        /// The field starts as an empty string rather than null, so binding code that reads it gets
        /// a string even before it is set.
        /// </summary>
        private string viewTemplateNameLeft = string.Empty;

        /// <summary>
        /// Название шаблона DataTemplate отображаемого в левой части MainWindow
        /// </summary>
        public string ViewTemplateNameLeft
        {
            get { return viewTemplateNameLeft; }
            set { viewTemplateNameLeft = value; }
        }

        /// <summary>
        /// Создает экземпляр <see cref="MainWindowElementViewModel"/>
        /// </summary>
        /// <param name="model">Объект Dto</param>
        public MainWindowElementViewModel(IModelContext<BaseDto> model) : base(model)
        {
        }
    }
}
