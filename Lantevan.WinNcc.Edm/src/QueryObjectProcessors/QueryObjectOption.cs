namespace Lantevan.WinNcc.Edm.QueryObjectProcessors
{
    /// <summary>
    /// Варианты обработки <see cref="QueryObject"/>
    /// </summary>
    public enum QueryObjectOption
    {
        /// <summary>
        /// Возвращает коллекцию представляющую фактические сущности из базы данных
        /// </summary>
        GetEntityObjects,

        /// <summary>
        /// Возвращает коллекцию идентификаторов запрошенных в <see cref="QueryObject"/> объектов
        /// </summary>
        GetObjectIds,

        /// <summary>
        /// Возвращает количество объектов
        /// </summary>
        GetAmountOfObjects = 3
    }
}
