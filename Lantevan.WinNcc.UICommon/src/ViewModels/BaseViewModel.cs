using Lantevan.WinNcc.UICommon.WeakEvents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Базовый класс для представлений.
    /// </summary>
    /// <typeparam name="T"> Тип представляемой модели.</typeparam>
    public abstract class BaseViewModel<T> : ViewModel
    {
        /// <summary>
        /// Экземпляр делегата, вызываемого для проверки изменения состояния "грязности" модели.
        /// </summary>
        public Func<bool> CheckIsDirty;

        /// <summary>
        /// Значение свойства, определяющего является ли модель "грязной".
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        public BaseViewModel(IModelContext<T> context)
            :base() 
        {
            Context = context;
            if(Context != null)
            {
                ModelContextEventManager.AddListener(Context, this);
            }

            // The default check derives dirtiness from the changed-property list; setting
            // CheckIsDirty to null falls back to the stored flag.
            CheckIsDirty = ProtectedCheckIsDirty;
        }

        /// <summary>
        /// Список измененных свойств модели.
        /// </summary>
        public IList<string> ChangedProperties
        {
            get
            {
                if (Context == null)
                {
                    // A fresh empty list is returned on every call, so items added to it are lost
                    // and the model reads as clean.
                    return new List<string>();
                }

                return Context.ChangedProperties;
            }
        }

        /// <summary>
        /// Контекст модели.
        /// </summary>
        public IModelContext<T> Context { get; private set; }

        /// <summary>
        /// Значение свойства, определяющего является ли модель "грязной".("Грязной" считается такая модель, в которой были
        /// измения после последнего сохранения).
        /// </summary>
        public override bool IsDirty
        {
            get 
            {
                if(CheckIsDirty == null)
                {
                    return this.isDirty;
                }

                // When the delegate is set, the backing field is ignored, so assigning true has no
                // effect while no property is listed as changed.
                return CheckIsDirty();
            }

            set 
            {
                this.isDirty = value;
                if(!value)
                {
                    // Clearing the list is what makes the default check report clean after a save;
                    // with a null context this clears a throwaway list.
                    ChangedProperties.Clear();
                }

                Notify("IsDirty");
                // HasError is raised as well, so the screen re-evaluates it whenever the dirty
                // state is set.
                Notify(() => HasError);
            }
        }

        /// <summary>
        /// Возвращает одтипизированный контекст модели.
        /// </summary>
        /// <typeparam name="TResult"> Тип модели в контексте.</typeparam>
        /// <returns> Одтипизированный контекст.</returns>
        public override IModelContext<TResult> GetContext<TResult>()
        {
            // The double cast compiles for any TResult but throws InvalidCastException at run time
            // unless the context actually implements IModelContext<TResult>.
            return (IModelContext<TResult>)(object)Context;
        }

        /// <summary>
        /// Проверяет модель на предмет ее "грязности".
        /// </summary>
        /// <returns> True -- модель "грязная",False  -- модель не была "испачкана".</returns>
        protected bool ProtectedCheckIsDirty()
        {
            return ChangedProperties.Any();
        }
    }
}
