namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Описание модели представления: тип модели и атрибут с её свойствами.
    /// </summary>
    /// <typeparam name="TViewModel">Тип, описывающий модель представления.</typeparam>
    /// <typeparam name="TAttribute">Тип атрибута модели.</typeparam>
    public class ViewModelDescription<TViewModel, TAttribute>
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ViewModelDescription(TViewModel viewModel, TAttribute attribute)
        {
            ViewModel = viewModel;
            Attribute = attribute;
        }

        /// <summary>
        /// Модель представления.
        /// </summary>
        public TViewModel ViewModel { get; private set; }

        /// <summary>
        /// Атрибут модели представления.
        /// </summary>
        public TAttribute Attribute { get; private set; }
    }
}
