namespace Lantevan.WinNcc.UICommon.ViewModels
{

    /// <summary>
    /// Представляет состояние визуального представления коллекции колонок.
    /// </summary>
    public class ColumnCollectionViewModel : BaseViewModel<ColumnModelCollection>
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ColumnCollectionViewModel"/>.
        /// </summary>
        /// <param name="collection">Коллекция колонок.</param>
        public ColumnCollectionViewModel(ColumnModelCollection collection)
            : base(new ModelContextBase<ColumnModelCollection>(collection))
        {
            // The collection is wrapped in its own context, so this view model does not share a
            // context with other objects.
            this.ViewModelTemplate = "ColumnCollectionTemplate";
        }
    }
}
