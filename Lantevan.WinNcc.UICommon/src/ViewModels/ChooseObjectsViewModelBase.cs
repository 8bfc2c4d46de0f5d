namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.Collections;

    /// <summary>
    /// ViewModel для выбора объектов.
    /// </summary>
    /// <typeparam name="TModel">Тип объекта.</typeparam>
    public class ChooseObjectsViewModelBase<TModel> : CollectionViewModel<TModel> where TModel : BaseDto
    {
        /// <summary>
        /// Поле обязательной информации.
        /// </summary>
        private string overlayText;

        /// <summary>
        /// Сообщение в режиме ожидания загрузки данных.
        /// </summary>
        private string operationDescription;

        /// <summary>
        /// Поле текста инструкции.
        /// </summary>
        private string helpText;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Модель.</param>
        public ChooseObjectsViewModelBase(IModelContext<BaseDto> model)
            : base(model, null)
        {
            ViewModelTemplate = "ChooseObjectTemplateWithoutSelector";

            // The status bar shows a search box bound to the same model context as the list.
            StatusView = new DtoObjectViewModel(model)
            {
                ViewModelTemplate = "SearchBoxTemplate"
            };

            // Registering the status view as a child lets it take part in the parent view model's
            // child handling.
            AddChildView(StatusView);
        }

        /// <summary>
        /// Поле информации.
        /// </summary>
        public string InformationText { get; set; }

        /// <summary>
        /// Текст инструкции.
        /// </summary>
        public string HelpText
        {
            get
            {
                return helpText;
            }

            set
            {
                helpText = value;
                // The property name is passed as a string, so renaming the property also requires
                // changing this literal.
                Notify("HelpText");
            }
        }

        /// <summary>
        /// Описание операции.
        /// </summary>
        public string OperationDescription
        {
            get
            {
                return operationDescription;
            }

            set
            {
                operationDescription = value;
                Notify("OperationDescription");
            }
        }

        /// <summary>
        /// Обязательная информации.
        /// </summary>
        public string OverlayText
        {
            get
            {
                return overlayText;
            }

            set
            {
                overlayText = value;
                Notify("OverlayText");
            }
        }

        /// <summary>
        /// Строка состояния.
        /// </summary>
        public IViewModel StatusView
        {
            get;
            protected set;
        }
    }
}
