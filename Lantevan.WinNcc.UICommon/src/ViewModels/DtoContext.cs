using System;
using System.ComponentModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
  /// <summary>
  /// Контекст Dto-объектов
  /// </summary>
  /// <remarks>
  /// Данный контекст связан с Dto-объектом через свойство Value.
  /// При обновлении этого свойства подписчикам контекста присылается уведомление с аргументом типа 
  /// <see cref="ModelContextUpdatedEventArgs"/>, содержащим идентификатор Dto-объекта, его тип и идентификатор сессии.
  /// При получении событий системы об изменении объекта контекст перечитывает его данные с сервера.
  /// </remarks>
  public class DtoContext : ContextWithSource<QueryObject, BaseDto>
  {
    /// <summary>
    /// Конструктор контекста DTO-объекта
    /// </summary>
    public DtoContext()
      : base(null)
    {
      // Both flags are on by default: the context reacts to server events and loads the object
      // with deep loading.
      ShouldSelfUpdate = true;
      LoadFullData = true;
    }

    /// <summary>
    /// Получить тип объекта, который отображается в контексте
    /// </summary>
    /// <returns>Тип объекта</returns>
    public DomainModel? GetObjectType()
    {
      // Null when there is no object, so callers must check before using the value.
      return Value == null ? null : Value.DomainType;
    }

    #region Overrides of ContextBase<BaseDto>

    /// <summary>
    /// Проверяет менялось ли свойство DtoProxy
    /// </summary>
    /// <param name="managerType">fixed value from base class</param>
    /// <param name="sender">DtoProxy, that raised event</param>
    /// <param name="e">event arguments</param>
    /// <returns>result of the base implementation</returns>
    public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if (sender is DtoProxy && managerType == typeof(PropertyChangedEventManager))
      {
        // A property change on the proxy is forwarded before the base class handles the same
        // event.
        OnModelPropertyChanged((e as PropertyChangedEventArgs).PropertyName);
      }

      return base.ReceiveWeakEvent(managerType, sender, e);
    }

    /// <summary>
    /// Принудительно обновить контекст
    /// </summary>
    public override void Refresh()
    {
      // With no object there is nothing to reload, so Refresh does nothing.
      if (Value != null)
      {
        // Passing the object's own type makes ProcessContextUpdate reload from the server; an
        // empty session is sent.
        ProcessContextUpdate(Value.DomainType, Guid.Empty);
      }
    }

    #endregion

    /// <summary>
    /// Обновить контекст свежими данными с сервера
    /// </summary>
    /// <param name="dto">свежие данные Dto-объекта</param>
    /// <param name="session">сессия обновления события</param>
    /// <remarks>
    /// Метод устанавливает новое значение и посылает подписчикам сообщение ValueUpdated об обновлении объекта.
    /// </remarks>
    public void Update(BaseDto dto, Guid? session = null)
    {
      Value = dto;
      // Subscribers are notified even when the same object is set again.
      ValueUpdated(GetUpdateArguments(session));
    }

    /// <summary>
    /// получить идентификатор объекта.
    /// </summary>
    /// <returns>идентификатор объекта.</returns>
    protected int GetId()
    {
      // Throws if Value is null; callers must check first.
      return Value.Id;
    }

    /// <summary>
    /// получить аргументы события обновления контекста.
    /// </summary>
    /// <param name="sessionId">идентификатор сессии. тот же параметр будет передан подписчику события вместе с аргументами.</param>
    /// <returns>аргументы события обновления контекста.</returns>
    protected override ModelContextUpdatedEventArgs GetUpdateArguments(Guid? sessionId = null)
    {
      // -1 marks a context with no object.
      var id = -1;
      if (Value != null)
        id = GetId();
      // GetObjectType is null when Value is null; the default type is sent with the -1 id then.
      return new ModelContextUpdatedEventArgs(id, GetObjectType().GetValueOrDefault(), sessionId);
    }

    /// <summary>
    /// Обрабатывает событие об обновлении контекста.
    /// </summary>
    /// <param name="vipNetEventArgs">аргументы, содержащие список обновлений модели данных</param>
    protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
    {
      // Only a summary key info state event for this exact type and Id triggers a reload; other
      // events are ignored.
      if (!ShouldSelfUpdate || Value == null) return;

      var dataChange = vipNetEventArgs.EventsData.OfType<SummaryKeyInfoStateEventData>().
        FirstOrDefault(x => x.EntityType == Value.DomainType && x.ObjectId == Value.Id);

      if (dataChange != null)
      {
        ProcessContextUpdate(dataChange.EntityType, vipNetEventArgs.SessionId);
      }
    }

    /// <summary>
    /// Обработать обновление контекста
    /// </summary>
    /// <param name="entityType">Тип изменившегося объекта</param>
    /// <param name="sessionId">идентификатор сессии</param>
    /// <remarks>
    /// Выполняется проверка на соответствие типа изменившегося объекта типу объекта в контексте. Если 
    /// типы совпадают, то контекст обновляется с сервера, иначе подписчикам посылается сообщение об обновлении.
    /// </remarks>
    protected virtual void ProcessContextUpdate(DomainModel? entityType, Guid? sessionId = null)
    {
      // The query always filters by this object's Id; it gets a target type only when the changed
      // type matches.
      var query = new QueryObject();
      query.Filters["Id"] = GetId();
      var type = GetObjectType();
      if (type != null && type == entityType)
      {
        query.TargetType = entityType;
      }

      // No target type means the types differ, so subscribers are told of an update without a
      // reload.
      if (query.TargetType != null)
      {
        RefreshContext(query);
      }
      else
      {
        ValueUpdated(GetUpdateArguments(sessionId));
      }
    }

    #region Overrides of ContextWithSource<BaseDto,QueryObject>

    /// <summary>
    /// Обновление из запроса
    /// </summary>
    /// <param name="source">Запрос, содержащий данные для обновления</param>
    protected override BaseDto Refresh(QueryObject source)
    {
      RefreshContext(source);
      return Value;
    }

    /// <summary>
    /// Обновить контекст, исходя из переданного запроса.
    /// </summary>
    /// <param name="query">запрос.</param>
    private void RefreshContext(QueryObject query)
    {
      query.IsDeepLoad = LoadFullData;
      // Takes the first result; if the server returns nothing, Value stays as it was.
      var dto = Service.GetEntityObjectsByQuery(query).FirstOrDefault();
      if (dto != null)
      {
        Value = dto;
      }
    }
    #endregion
  }
}
