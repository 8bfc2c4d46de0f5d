using System;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.ModelContracts.Attributes
{
    /// <summary>
    /// Атрибут для указания правила обновления сущности (обработки примитивного сообщения об обновлении сущности)
    /// </summary>
    /// <remarks>
    /// Применим для обновления (Add, Update, Delete) самой сущности (поле содержит ее первичный ключ), всех свойств перадресации сущности (поле пусто),
    /// а также любого свойства в перадресации любого вложенного уровня (указан путь типа "navigationprop.innernavigationprop[...].fieldName")
    /// </remarks>
    [AttributeUsage(AttributeTargets.Interface, AllowMultiple = true)]
    public class UpdateRuleAttribute : Attribute
    {
        /// <summary>
        /// Создает экземпляр класса UpdateRuleAttribute
        /// </summary>
        /// <param name="propertyName">
        /// Имя свойства, которое является первичным ключом для обновляемой сущности (свойства перечислены через запятую), либо имя отслеживаемой перадресации
        /// Для обновления сущности, указывается пустая строка
        /// Для обновления по любой перадресации указывается ModelContracts.Constants.QualificationFieldNames.ALL
        /// Для обновления по любой перадресации любого вложенного уровня, имя указывается через разделитель ModelContracts.Constants.PropertyPath.SEPARATOR
        /// Для обработки обновления по типу указать ModelContracts.Constants.QualificationFieldNames.TYPE
        /// </param>
        /// <param name="modelType">Тип модели обновления (NccModel)</param>
        public UpdateRuleAttribute(string propertyName, DomainModel modelType)
        {
            // The name is stored exactly as given. An empty string, a key list, a path or a
            // constant all pass through unchanged and are interpreted by whatever reads the
            // attribute.
            this.PropertyName = propertyName;
            this.ModelType = modelType;
        }

        /// <summary>
        /// Получает или задает тип модели обновления
        /// </summary>
        public DomainModel ModelType { get; private set; }

        /// <summary>
        /// Получает или имя свойства, которое является внешним ключом для обновляемой сущности (свойства перечислены через запятую), либо имя перадресации
        /// </summary>
        public string PropertyName { get; private set; }
    }
}
