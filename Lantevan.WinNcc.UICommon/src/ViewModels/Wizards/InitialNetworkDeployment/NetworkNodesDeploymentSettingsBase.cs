namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    /// <summary>
    /// Базовый класс, содержащий параметры развертывания начальной схемы, определяющие свойства для валидации вводимых значений.
    /// </summary>
    public abstract class NetworkNodesDeploymentSettingsBase : DeploymentSettingsBase, INetworkNodesDeploymentSettings
    {
        #region C.STR
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NetworkNodesDeploymentSettingsBase"/>.
        /// </summary>
        /// <param name="numberOfAvailableLicenses">Количество доступных лицензий.</param>
        /// <param name="context">Контекст развертывания начальной схемы.</param>
        protected NetworkNodesDeploymentSettingsBase(int numberOfAvailableLicenses, InitialNetworkDeploymentContext context) :
            base(context)
        {
            this.MaximumAvailable = numberOfAvailableLicenses;
        }
        #endregion

        #region Публичные свойства

        /// <summary>
        /// Возвращает сообщение описывающее ошибки в полях этого экземпляра класса.
        /// </summary>
        public string Error
        {
            // Object-level error is always empty; validation is done per property through the
            // indexer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Возможные параметры формата задания имен всех узлов.
        /// </summary>
        public string FormatOfNameText
        {
            // Example: "Coordinator " plus the separator plus an empty postfix gives the preview
            // template.
            get { return this.PrefixText + this.SeparatorText + this.PostfixText; }
        }

        /// <summary>
        /// Постфиксная часть заготовки для имени всех узлов.
        /// </summary>
        public string PostfixText { get; set; }

        /// <summary>
        /// Префиксная часть заготовки для имен всех узлов.
        /// </summary>
        public string PrefixText { get; set; }

        /// <summary>
        /// Возвращает разделитель частей имени всех узлов.
        /// </summary>
        public string SeparatorText
        {
            get { return Properties.Resources.Number2; }
        }
        #endregion

        #region Реализация интерфейса INetworkNodesDeploymentSettings
        /// <summary>
        /// См. описание члена <see cref="INetworkNodesDeploymentSettings"/>.
        /// </summary>
        public abstract int MaxLengthOfInnerText { get; }

        /// <summary>
        /// См. описание члена <see cref="INetworkNodesDeploymentSettings"/>.
        /// </summary>
        public abstract int MaxQuantity { get; }

        /// <summary>
        /// См. описание члена <see cref="INetworkNodesDeploymentSettings"/>.
        /// </summary>
        public abstract int Quantity { get; set; }
        #endregion

        #region Защищенные поля и свойства

        /// <summary>
        /// Максимально доступное количество узлов с учетом количество доступных лицензий.
        /// </summary>
        protected int MaximumAvailable { get; set; }

        /// <summary>
        /// Максимальная длина имен сгенерированных узлов.
        /// </summary>
        protected const int MaxLengthOfName = 50;

        /// <summary>
        /// Регулярное выражение запрещенных символов для использования в составе имени узлов.
        /// </summary>
        protected const string FormatOfNamePattern = @"[\*\?:\\/""\|\&]+";
        #endregion

        #region Публичные индексаторы
        /// <summary>
        /// Возвращает сообщение о проверке свойства на корректную запись.
        /// </summary>
        /// <param name="columnName">Имя свойства для проверки.</param>
        /// <returns>Сообщение о проверке свойства на корректную запись.</returns>
        public abstract string this[string columnName] { get; }
        #endregion
    }
}
