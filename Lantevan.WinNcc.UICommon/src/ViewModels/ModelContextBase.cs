namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    using Factories;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ModelContracts;
    using Lantevan.WinNcc.ModelContracts.WeakEvents;

    using Unity;

    /// <summary>
    /// Класс представления модели контекста на основе базовой модели
    /// </summary>
    /// <typeparam name="T">Тип контекста представления модели</typeparam>
    public class ModelContextBase<T> : IModelContext<T>, System.Windows.IWeakEventListener, IModelContextBase where T : class
    {
        /// <summary>
        /// Поле прокси
        /// </summary>
        private DtoProxy proxy = null;

        /// <summary>
        /// Поле интерфейса службы клиента
        /// </summary>
        protected readonly IClientService Service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Поле конкретного поставщика событий
        /// </summary>
        private readonly ISpecificEventProvider provider = ModelsFactory.Container.Resolve<ISpecificEventProvider>();

        /// <summary>
        /// Поле значения
        /// </summary>
        private T value;

        /// <summary>
        /// Задает экземпляр класса контекста представления модели на основе базовой модели
        /// </summary>
        /// <param name="value">Значение</param>
        public ModelContextBase(T value)
        {
            // Subscribes weakly to the event provider, so this context does not keep the
            // provider's listener alive.
            SpecificEventProviderEventManager.AddListener(this.provider, this);

            this.value = value;
            // The proxy reads Value lazily through the lambda, so it sees whatever Value holds
            // later, not a snapshot.
            this.Proxy = new DtoProxy(() => this.Value);
            // An empty property name subscribes to every property change on the proxy.
            PropertyChangedEventManager.AddListener(this.Proxy, this, string.Empty);
        }

        /// <summary>
        /// Событие изменения свойств контекста
        /// </summary>
        public event EventHandler<ModelContextPropertyChangedEventArgs> OnContextPropertyChanged;

        /// <summary>
        /// Событие обновления значения
        /// </summary>
        public event EventHandler<ModelContextUpdatedEventArgs> OnValueUpdated;
        
        /// <summary>
        /// Возвращает список измененных свойств
        /// </summary>
        public IList<string> ChangedProperties
        {
            get
            {
                if (this.proxy == null)
                {
                    // Returns a new empty list each time, so items added to it are not kept.
                    return new List<string>();
                }

                return this.proxy.ChangedProperties;
            }
        }

        /// <summary>
        /// Возвращает или задает признак загрузки полных данных
        /// </summary>
        public bool LoadFullData { get; set; }

        public dynamic Proxy
        {
            get
            {
                return this.proxy;
            }

            protected set
            {
                this.proxy = value;
            }
        }

        /// <summary>
        /// Возвращает или задает значение признака обновления контекста
        /// </summary>
        public bool ShouldSelfUpdate { get; set; }

        /// <summary>
        /// Возвращает или задает значение
        /// </summary>
        public T Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
                this.OnValueChanged();
                // OnValueUpdated is not raised when Value is set to null, but the proxy cache is
                // still cleared.
                if ((this.OnValueUpdated != null) && (value != null))
                {
                    this.OnValueUpdated(this, this.GetUpdateArguments());
                }
            }
        }

        /// <summary>
        /// Обновляет информацию по текущей сущности
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Принимает слабое событие
        /// </summary>
        /// <param name="managerType">Тип менеджера</param>
        /// <param name="sender">Источник</param>
        /// <param name="e">Параметры события</param>
        public virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (e is ObjectChangedEventArgs)
            {
                this.OnObjectChanged(sender, e as ObjectChangedEventArgs);
            }

            if (e is VipNetEventArgs)
            {
                this.OnEventsOccured(sender, e as VipNetEventArgs);
            }

            // Reports every weak event as handled, including event types neither branch
            // recognises.
            return true;
        }

        /// <summary>
        /// Получает аргументы обновления
        /// </summary>
        protected virtual ModelContextUpdatedEventArgs GetUpdateArguments(Guid? sessionId = null)
        {
            // Default arguments with id 0, the default domain model and an empty session;
            // subclasses override this to give real data.
            return new ModelContextUpdatedEventArgs(0, default(DomainModel), Guid.Empty);
        }

        /// <summary>
        /// Обрабатывает события
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="vipNetEventArgs">Аргументы событий из VipNet контейнера</param>
        protected virtual void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
        }

        /// <summary>
        /// Вызывает событие OnContextPropertyChanged
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected void OnModelPropertyChanged(string propertyName)
        {
            if (this.OnContextPropertyChanged != null)
            {
                this.OnContextPropertyChanged(this, new ModelContextPropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Очищает кэш значения при изменении
        /// </summary>
        protected virtual void OnValueChanged()
        {
            // Proxy is dynamic, so a proxy without ClearValueCache fails only at run time.
            Proxy.ClearValueCache();
        }

        /// <summary>
        /// Обрабатывает обновление контекста
        /// </summary>
        /// <param name="entityType">Тип сущности</param>
        /// <param name="sessionId">Идентификатор сессии</param>
        protected virtual void ProcessContextUpdate(DomainModel? entityType, Guid? sessionId = null)
        {
        }

        /// <summary>
        /// Вызывает событие OnValueUpdated
        /// </summary>
        /// <param name="updateArguments">Аргументы обновления значения</param>
        protected void ValueUpdated(ModelContextUpdatedEventArgs updateArguments)
        {
            if (this.OnValueUpdated != null)
            {
                this.OnValueUpdated(this, updateArguments);
            }
        }

        /// <summary>
        /// Обрабатывает события объекта
        /// </summary>
        /// <param name="sender">Источник</param>
        /// <param name="args">Аргументы изменения объекта</param>
        private void OnObjectChanged(object sender, ObjectChangedEventArgs args)
        {
        }
    }

    /// <summary>
    /// Контекст с источником данных
    /// </summary>
    /// <typeparam name="TSource">Тип источника данных</typeparam>
    /// <typeparam name="T">Тип контекста для отображения в представлении на основе шаблонов</typeparam>
    public abstract class ContextWithSource<TSource, T> : ModelContextBase<T> where TSource : class where T : class
    {
        /// <summary>
        /// Источник данных
        /// </summary>
        protected TSource source;

        /// <summary>
        /// Обновляет контекст с исходными данными
        /// </summary>
        /// <param name="source">Источник</param>
        protected abstract T Refresh(TSource source);
        
        /// <summary>
        /// Задает экземпляр класса контекста с источником типа данных и контекста для отображения
        /// в представлении на основе данных шаблонов
        /// </summary>
        protected ContextWithSource(T value)
            : base(value)
        {
        }

        /// <summary>
        /// Обновляет данные контекста
        /// </summary>
        public override void Refresh()
        {           
            // Uses the stored source; before UpdateSource has been called it is null.
            this.Value = Refresh(source);
        }
        
        /// <summary>
        /// Обновляет источник данных
        /// </summary>
        /// <param name="contextDataSource">Источник данных</param>
        public void UpdateSource(TSource contextDataSource)
        {
            // The source must be stored before Refresh, which reads the field.
            this.source = contextDataSource;
            this.Refresh();
        }
    }
}
