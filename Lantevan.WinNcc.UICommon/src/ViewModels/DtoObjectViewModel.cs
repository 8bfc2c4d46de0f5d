/*
 * Wraps a BaseDto in a model context and exposes it to WPF bindings through a dynamic proxy, the
 * list of changed properties and a save operation that sends the object to the service. Weak
 * events from ModelContextEventManager arrive in ReceiveWeakEvent. A value replacement resets the
 * dirty flag and re-raises the proxy and every context-dependent property. A single property
 * change is forwarded together with IsDirty. Server event batches arrive in OnEventsOccured, which
 * matches them against the proxy's DomainType and Id and compares session ids to decide between
 * closing a dialog, showing a conflict warning or clearing the dirty flag. Two static caches are
 * shared by all instances: DTO type to query target, and runtime view model type to its
 * context-dependent property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.WeakEvents;
using Unity;
using Lantevan.WinNcc.Factories;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// ViewModel для объектов типа BaseDto.
    /// </summary>
    public class DtoObjectViewModel : BaseViewModel<BaseDto>
    {
        #region static

        /// <summary>
        /// Кэш query-object.
        /// </summary>
        private static readonly Dictionary<Type, QueryObject> Cache = new Dictionary<Type, QueryObject>();

        /// <summary>
        /// Хранит список свойств, значения которых зависят от текущего контекста.
        /// </summary>
        private static readonly IDictionary<Type, IEnumerable<string>> contextDependentPropertiesCache =
            new Dictionary<Type, IEnumerable<string>>();
        #endregion

        #region fields

        /// <summary>
        /// Глобальные параметры клиента.
        /// </summary>
        private readonly ClientGlobalParams globalParams = ModelsFactory.Container.Resolve<ClientGlobalParams>();
        #endregion

        #region ctors

        /// <summary>
        /// Fills the query cache once per application domain. GetObject&lt;T&gt; indexes it by
        /// exact typeof(T), so a DTO type not added here makes that lookup throw
        /// KeyNotFoundException, and adding a type twice would throw in Add.
        /// </summary>
        static DtoObjectViewModel()
        {
            Cache.Add(typeof(AppliedTaskDto),
                        new QueryObject { TargetType = DomainModel.AppliedTask });
            Cache.Add(typeof(AppliedTaskRegistrationDto),
                        new QueryObject { TargetType = DomainModel.AppliedTaskRegistration });
            Cache.Add(typeof(UserDto), new QueryObject { TargetType = DomainModel.User });
            Cache.Add(typeof(CoordinatorDto),
                        new QueryObject { TargetType = DomainModel.Coordinator });
            Cache.Add(typeof(WorkstationDto),
                        new QueryObject { TargetType = DomainModel.Workstation });
            Cache.Add(typeof(NetworkGroupDto),
                        new QueryObject { TargetType = DomainModel.NetworkGroup });
            Cache.Add(typeof(NetworkDto), new QueryObject { TargetType = DomainModel.Network });
            Cache.Add(typeof(DivisionDto), new QueryObject { TargetType = DomainModel.Division });
            Cache.Add(typeof(NetworkNodeDto),
                        new QueryObject { TargetType = DomainModel.NetworkNode });
            Cache.Add(typeof(UserDivisionRegistrationDto),
                        new QueryObject { TargetType = DomainModel.UserDivisionRegistration });
            Cache.Add(typeof(UserDivisionLinkDto), new QueryObject { TargetType = DomainModel.UserDivisionLink });
            Cache.Add(typeof(SoftwareUpdateDto), new QueryObject { TargetType = DomainModel.SoftwareUpdate });
            Cache.Add(typeof(ImportDto), new QueryObject { TargetType = DomainModel.Import });
            Cache.Add(typeof(ExportDto), new QueryObject { TargetType = DomainModel.Export });
            Cache.Add(typeof(ImportContentDto), new QueryObject { TargetType = DomainModel.ImportContent });
            // The target here is the bitwise OR of four DomainModel values, so a query built from
            // this entry carries all four at once.
            Cache.Add(typeof(NetworkObjectDto), new QueryObject{TargetType = DomainModel.NetworkNode | DomainModel.NetworkGroup | DomainModel.Division | DomainModel.User});
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса DtoObjectViewModel.
        /// <param name="context">Прокси-объект DtoBase.</param>
        /// </summary>
        public DtoObjectViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса DtoObjectViewModel.
        /// <param name="model">Объект типа DtoBase.</param>
        /// </summary>
        public DtoObjectViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Получает изменённые свойства.
        /// </summary>
        public IList<string> ChangedProperties
        {
            // Recomputed on every read, so it reflects the context at the moment of the call; with
            // no context it yields a fresh empty list.
            get { return GetChangedProperties(); }
        }

        /// <summary>
        /// Получает прокси объекта Dto.
        /// </summary>
        public dynamic DtoProxy
        {
            // Dynamic, so members such as DomainType and Id used in OnEventsOccured are resolved
            // at run time against whatever proxy the context supplies.
            get { return Context == null ? null : Context.Proxy; }
        }

        /// <summary>
        /// Получает глобальные параметры клиента.
        /// </summary>
        public ClientGlobalParams GlobalParams
        {
            get { return globalParams; }
        }

        /// <summary>
        /// Получает или задает значение, определяющее, находится ли модель в режиме редактирования.
        /// </summary>
        public bool IsInEditMode { get; set; }

        /// <summary>
        /// Флаг определяет, выполняется ли операция по изменению объекта.
        /// </summary>
        public bool ModificationInProgress { get; set; }

        /// <summary>
        /// Получает список зависимых от контекста свойств.
        /// </summary>
        protected virtual IEnumerable<string> ContextDependentProperties
        {
            get
            {
                // The dictionary is static and shared by every instance, so access is serialized
                // with a lock on the dictionary itself.
                lock (contextDependentPropertiesCache)
                {
                    if (!contextDependentPropertiesCache.ContainsKey(GetType()))
                    {
                        // Keyed by the runtime type, so each derived view model gets its own list.
                        // The stored value is a deferred LINQ query: reflection runs each time it
                        // is enumerated, after the lock has been released. Passing true to
                        // GetCustomAttributes also finds attributes inherited from overridden base
                        // properties.
                        contextDependentPropertiesCache.Add(GetType(), GetType().GetProperties()
                                                                            .Where(prop => prop.GetCustomAttributes(typeof(ContextDependentPropertyAttribute), true).Any())
                                                                            .Select(property => property.Name));
                    }

                    return contextDependentPropertiesCache[GetType()];
                }
            }
        }
        #endregion

        #region methods


        /// <summary>
        /// Обрабатывает событие.
        /// </summary>
        /// <param name="managerType">Тип менеджера, который посылает событие.</param>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Параметры, связанные с событием.</param>
        /// <returns>Метод возвращает true, если событие обработано успешно.</returns>
        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only ModelContextEventManager events are dispatched here. The two type checks are
            // independent, and the base handler is always called afterwards, with its result
            // returned.
            if (managerType == typeof(ModelContextEventManager))
            {
                if (e is ModelContextUpdatedEventArgs)
                {
                    OnContextValueUpdated(sender, e as ModelContextUpdatedEventArgs);
                }

                if (e is ModelContextPropertyChangedEventArgs)
                {
                    OnContextPropertyChanged(sender, e as ModelContextPropertyChangedEventArgs);
                }
            }

            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        /// <summary>
        /// Сохраняет изменения.
        /// </summary>
        /// <returns>Результат сохранения.</returns>
        public override SaveDataResult SaveData()
        {
            // Without a context or a service, it reports failure without contacting the server.
            if ((Context == null) || (service == null))
            {
                return new SaveDataResult(false);
            }

            Guid result;

            // View models that also implement IOptionalParametersView pass their extra parameters
            // along with the single modified object.
            if (this is IOptionalParametersView)
            {
                result = service.ModifyObjects(new List<BaseDto>() { Context.Value }, (this as IOptionalParametersView).GetOptionalParameters());
            }
            else
            {
                result = service.ModifyObjects(new List<BaseDto>() { Context.Value });
            }

            // The Guid returned by ModifyObjects is wrapped as the save result.
            return new SaveDataResult(result);
        }

        /// <summary>
        /// Загружает с сервера объект заданного типа по идентификатору.
        /// </summary>
        /// <typeparam name="T">Тип Dto-объекта (из кэша query-object).</typeparam>
        /// <param name="id">Идентификатор объекта.</param>
        /// <returns>Объект или null, если он не найден.</returns>
        protected T GetObject<T>(int id) where T : BaseDto
        {
            // A new QueryObject is built from the cached target instead of reusing the cached
            // instance, so the Id filter added next does not alter the shared static entry.
            var query = new QueryObject(Cache[typeof(T)].TargetType);
            query.Filters["Id"] = id;
            // OfType<T> discards any returned objects of other types, and FirstOrDefault gives
            // null when nothing matches.
            return service.GetEntityObjectsByQuery(query).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Возвращает список свойств, были изменены от момента создания контекста.
        /// </summary>
        /// <returns>Список свойств, были изменены от момента создания контекста.</returns>
        protected virtual IList<string> GetChangedProperties()
        {
            if (Context == null)
            {
                return new List<string>();
            }

            return Context.ChangedProperties;
        }

        /// <summary>
        /// Вызывается при изменении свойства контекста.
        /// </summary>
        /// <param name="sender">Объект, породивший сообщение.</param>
        /// <param name="e">Аргумент.</param>
        protected virtual void OnContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes named "Context" are not forwarded. Every other change is re-raised under its
            // own name, and IsDirty is re-raised too because any edit can change it.
            if (e.PropertyName != "Context")
            {
                Notify(e.PropertyName);
                Notify(() => IsDirty);
            }
        }

        /// <summary>
        /// Вызывается при изменении контекста.
        /// </summary>
        protected virtual void OnContextRefreshed()
        {
            RefreshCustomProperties();
        }

        /// <summary>
        /// Обрабатывает события.
        /// </summary>
        /// <param name="args">Аргументы.</param>
        /// <param name="sender">Объект, вызвавший событие.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Only Context.Value is checked here, not Context itself. Events are ignored while no
            // object is loaded.
            if (Context.Value == null)
            {
                return;
            }

            // A key-info event for this same entity type and Id that comes from another session is
            // treated as a remote modification and triggers the conflict warning.
            if (args.SessionId != service.SessionId && args.EventsData.OfType<SummaryKeyInfoStateEventData>().Any(x => x.EntityType == DtoProxy.DomainType && x.ObjectId == DtoProxy.Id))
            {
                ProcessObjectModification();
            }

            // Only the first composite event whose type matches and whose identifier list contains
            // this object's Id is considered.
            var receivedEventData =
                args.EventsData.OfType<CompositeObjectEventData>()
                    .FirstOrDefault(arg => arg.EntityType == DtoProxy.DomainType && arg.ObjectIdentifiers.Contains(DtoProxy.Id));

            if (receivedEventData == null)
            {
                return;
            }

            // Deletion is handled whichever session caused it.
            if (receivedEventData.EventType == DomainEventType.Deleted)
            {
                ProcessObjectDeletion();
            }

            // A modification from another session only raises the status warning and leaves local
            // edits untouched.
            if (receivedEventData.EventType == DomainEventType.Modified && args.SessionId != service.SessionId)
            {
                ProcessObjectModification();
            }

            // A modification echoed from this client's own session confirms its save, so the
            // object is marked clean.
            if (receivedEventData.EventType == DomainEventType.Modified && args.SessionId == service.SessionId)
            {
                IsDirty = false;
            }
        }

        /// <summary>
        /// Вызывается при обновлении контекста.
        /// </summary>
        /// <param name="sender">Объект, породивший сообщение.</param>
        /// <param name="e">Аргумент.</param>
        private void OnContextValueUpdated(object sender, ModelContextUpdatedEventArgs e)
        {
            // Order matters here: the dirty flag is cleared first, then DtoProxy is re-raised so
            // bindings read the new value, then context-dependent properties are refreshed.
            // InvalidateRequerySuggested makes WPF re-evaluate command CanExecute states against
            // the new object.
            IsDirty = false;
            Notify(() => DtoProxy);
            OnContextRefreshed();
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Обрабатывает случай удаления объекта.
        /// </summary>
        private void ProcessObjectDeletion()
        {
            // Takes the first open window that is a CommonDialog among all application windows,
            // not necessarily the one showing this object.
            Window openDialog = System.Windows.Application.Current.Windows.Cast<Window>().Where(win => win is CommonDialog).FirstOrDefault();
            if (openDialog != null)
            {
                // The dialog is closed and the user informed only when the parent is a
                // TabbedViewModel. In other cases nothing happens.
                if (Parent is TabbedViewModel)
                {
                    // Setting DialogResult on a window shown with ShowDialog closes it with a
                    // false result.
                    openDialog.DialogResult = false;
                    CustomMessageBox.Show(Properties.Resources.ObjectWasDeletedOnServer, Properties.Resources.InformationAboutObject);
                }
            }
        }

        /// <summary>
        /// Обрабатывает случай модификации объекта.
        /// </summary>
        private void ProcessObjectModification()
        {
            // Parents other than TabbedViewModel receive no notice of the remote change.
            if (Parent is TabbedViewModel)
            {
                var tabbedParent = Parent as TabbedViewModel;
                tabbedParent.StatusString = Properties.Resources.ObjectWasModifiedOnServerPossibleConflictOfUpdates;
            }
        }

        /// <summary>
        /// Обновляет зависимые от контекста свойства.
        /// </summary>
        private void RefreshCustomProperties()
        {
            // Raises a change notification for each property marked
            // ContextDependentPropertyAttribute, so bindings to values computed from the context
            // re-read them.
            foreach (string propertyName in ContextDependentProperties)
            {
                Notify(propertyName);
            }
        }
        #endregion
    }
}
