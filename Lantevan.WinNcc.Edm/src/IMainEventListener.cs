namespace Lantevan.WinNcc.Edm
{
    using global::NHibernate.Event;

    /// <summary>
    /// Главный обработчик событий NHibernate: регистрируется в <see cref="SessionFactory"/>
    /// как обработчик сохранения, вставки, обновления, удаления и сброса сущностей.
    /// </summary>
    public interface IMainEventListener : ISaveOrUpdateEventListener, IPreUpdateEventListener, IPreInsertEventListener,
        IDeleteEventListener, IPostUpdateEventListener, IFlushEntityEventListener
    {
    }
}
