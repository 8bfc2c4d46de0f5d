namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.QueryObjects;

    /// <summary>
    /// Коллекция видимых элементов только для работы с прикладыванием объектов к сетевым сегментам.
    /// Фильтрует список по сетевому сегменту, в котором находится выбранное подразделение.
    /// </summary>
    /// <typeparam name="TModel">Тип объектов</typeparam>
    /// <typeparam name="TQuery">Тип запроса</typeparam>
    public class CollectionViewModelUserDivisionLink<TModel, TQuery> : CollectionViewModelWithNetworkSelection<TModel, TQuery>
        where TModel : BaseDto where TQuery : QueryObject
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CollectionViewModelUserDivisionLink{TModel,TQuery}"/>.
        /// </summary>
        /// <param name="model">Интерфейс фабрики, для создания подобъектов вида</param>
        public CollectionViewModelUserDivisionLink(IModelContext<BaseDto> model)
            : base(model, null)
        {
        }

        #region Overrides of CollectionViewModelWithNetworkSelection<TModel,TQuery>

        /// <summary>
        /// Метод для получения наименования свойства по которому необходимо фильтровать.
        /// </summary>
        /// <returns>
        /// Наименоване свойства по которому необходимо фильтровать.
        /// </returns>
        protected override string GetFilterPropertyName() => "DivisionNetwork";

        #endregion
    }
}
