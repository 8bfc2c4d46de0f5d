/*
 * Wraps an applied-task registration DTO for editing. The constructor copies the DTO's additional
 * properties into a dynamic dictionary mapper that views bind to, and listens weakly for its
 * property changes. A background task builds a validation context for the node and hands it to the
 * UI thread. Setting that context on the mapper raises a change, which refreshes
 * HasValidationContext and re-raises every property. Validation errors from the base object and
 * from each dynamic property are merged, and UpdateDto writes the edited values back into the DTO
 * before saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public abstract class AppliedTaskRegistrationViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Set to 1 while a validation-context build runs and reset to 0 when it ends, so a second
        /// build started meanwhile does nothing.
        /// </summary>
        private int isUpdating;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskRegistrationViewModel" />
        /// </summary>
        public AppliedTaskRegistrationViewModel(IModelContext<BaseDto> context, IModelContext<BaseDto> editingNetworkNodeContext)
            : base(context)
        {
            EditingNetworkNodeContext = editingNetworkNodeContext;
            dynamic mappingObject = DtoProxy;
            // Builds a new object-valued dictionary from the DTO's metadata;
            // Model.AdditionalProperties is brought back in line with it only in UpdateDto.
            var properties = ((Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>)mappingObject.AdditionalProperties)
                .ToDictionary(pair => pair.Key, pair => (object)pair.Value);
            DynamicDictionaryMapper = new AppliedTaskRegistrationProperties(properties);
            Model = (AppliedTaskRegistrationDto)context.Value;

            // An empty property name subscribes to every property change of Dynamic. The weak
            // manager keeps the mapper from holding this view model alive, and changes arrive in
            // ReceiveWeakEvent.
            PropertyChangedEventManager.AddListener(Dynamic, this, string.Empty);
            // Derived overrides are read here, before their own constructor body runs, so their
            // value must not depend on derived fields.
            if (ForceValidationContextUpdate)
            {
                TriggerValidationContextUpdate();
            }
        }

        /// <summary>
        /// Возвращает динамический объект для биндинга
        /// </summary>
        public dynamic Dynamic
        {
            get { return DynamicDictionaryMapper; }
        }

        /// <summary>
        /// Возвращает коллекцию дополнительных свойств ЗРК
        /// </summary>
        public IDictionary<AppliedTaskRegistrationPropertyName, object> DynamicPropertiesDictionary
        {
            get
            {
                return DynamicDictionaryMapper.WrappedDictionary;
            }
        }

        /// <summary>
        /// Возвращает флаг обязательного сброса контекста валидации сразу после создания модели представления
        /// </summary>
        public virtual bool ForceValidationContextUpdate
        {
            get
            {
                return true;
            }
        }

        public bool HasValidationContext
        {
            get { return Dynamic.ValidationContext != null; }
        }

        /// <summary>
        /// Возвращает объект, используемый для редактирования узла сети
        /// </summary>
        protected IModelContext<BaseDto> EditingNetworkNodeContext { get; private set; }

        protected LicenseInfo LicenseInfo
        {
            get
            {
                var validationContext = ((AppliedTaskRegistrationProperties)DynamicDictionaryMapper).ValidationContext;
                // Null until a validation context has been set on the mapper.
                return validationContext == null ? null : validationContext.LicenseInfo.LicenseInfo;
            }
        }

        /// <summary>
        /// Возвращает модель
        /// </summary>
        protected AppliedTaskRegistrationDto Model { get; private set; }

        /// <summary>
        /// Возвращает наборы валидаторов данных модели
        /// </summary>
        protected IEnumerable<IObjectValidator> ModelValidators
        {
            get { return ValidationHelper.GetValidators(Dynamic.GetType()); }
        }

        private DynamicDictionaryMapperBase<AppliedTaskRegistrationPropertyName, object> DynamicDictionaryMapper { get; set; }

        public override IEnumerable<string> GetValidationErrors()
        {
            var result = base.GetValidationErrors().ToList();
            // The mapper's indexer yields the error text for each dynamic property key; blank
            // results mean no error and are dropped.
            result.AddRange(DynamicDictionaryMapper.DynamicProperties.Select(prop => DynamicDictionaryMapper[prop.Key]).Where(item => !string.IsNullOrWhiteSpace(item)));
            return result;
        }

        public void InvalidateDynamic()
        {
            DynamicDictionaryMapper.InvalidateProperties();
        }

        /// <summary>
        /// Переносит изменённые дополнительные свойства в Dto регистрации перед сохранением.
        /// </summary>
        public void UpdateDto()
        {
            // Keys deleted from the dynamic dictionary are removed from the DTO first; ToList
            // takes a snapshot so the DTO's dictionary can be changed while looping.
            foreach (var key in Model.AdditionalProperties.Keys.Except(DynamicPropertiesDictionary.Keys).ToList())
            {
                Model.AdditionalProperties.Remove(key);
            }

            foreach (var pair in DynamicPropertiesDictionary)
            {
                // Значения, заданные через Dynamic, хранятся как есть; на сервер они уходят строками.
                Model.AdditionalProperties[pair.Key] = pair.Value as BaseMetadata
                    ?? new StringMetadata { Value = Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture) };
            }
        }

        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var args = e as PropertyChangedEventArgs;
            if (managerType == typeof(PropertyChangedEventManager) && args != null)
            {
                // Only notifications from the dynamic mapper are handled here, and every event
                // still goes to the base implementation afterwards. Commands re-evaluate
                // CanExecute because edited values can change whether they may run.
                if (sender == Dynamic)
                {
                    AdditionalPropertiesChanged(args);
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        /// <summary>
        /// Установить контекст валидации дополнительных свойств
        /// </summary>
        /// <param name="validationContext">Контекст валидации</param>
        public void SetAdditionalPropertiesValidationContext(AppliedTaskRegistrationValidationContext validationContext)
        {
            ((AppliedTaskRegistrationProperties)DynamicDictionaryMapper).ValidationContext = validationContext;
        }

        /// <summary>
        /// Обрабатывает изменения дополнительных свойств
        /// </summary>
        /// <param name="e">Параметры</param>
        protected virtual void AdditionalPropertiesChanged(PropertyChangedEventArgs e)
        {
            // A ValidationContext change on the mapper, such as one made by
            // SetAdditionalPropertiesValidationContext, leads to ValidationContextChanged.
            if (e.PropertyName == "ValidationContext")
            {
                ValidationContextChanged();
            }
        }

        /// <summary>
        /// Возвращает максимальное значение свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected int GetPropertyMaximum(AppliedTaskRegistrationPropertyName propertyName)
        {
            var result = ValidationHelper.GetPropertyMaximum(ModelValidators, Dynamic, propertyName.ToString());
            // Falls back to 999999 when no validator gives a maximum; GetPropertyMinimum uses
            // -999999 in the same way.
            return result != null ? result.GetValueOrDefault() : 999999;
        }

        /// <summary>
        /// Возвращает минимальное значение свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected int GetPropertyMinimum(AppliedTaskRegistrationPropertyName propertyName)
        {
            var result = ValidationHelper.GetPropertyMinimum(ModelValidators, Dynamic, propertyName.ToString());
            return result != null ? result.GetValueOrDefault() : -999999;
        }

        /// <summary>
        /// Обрабатывает изменения контекста валидации
        /// </summary>
        protected virtual void ValidationContextChanged()
        {
            Notify(() => HasValidationContext);
            // Asks the mapper to re-raise its properties so bindings read them again under the new
            // context.
            Dynamic.InvalidateProperties();
        }

        private static void DispatchError(Exception ex)
        {
            // Rethrows the exception inside a dispatcher callback, so it surfaces on the UI thread
            // instead of ending with the background task.
            DispatcherHelper.Invoke(new Action(() => { throw ex; }), DispatcherPriority.Normal);
        }

        private void TriggerValidationContextUpdate()
        {
            // The node id is passed as task state and unboxed in UpdateModelContextTask;
            // LongRunning hints that the build may block and should not hold a pool thread.
            var task = new Task(UpdateModelContextTask, Model.NetworkNodeId, TaskCreationOptions.LongRunning);
            task.Start();
        }

        private void UpdateModelContext(AppliedTaskRegistrationValidationContext validationContext)
        {
            // The context is assigned on the dispatcher thread so the resulting change
            // notifications reach bindings there.
            DispatcherHelper.Invoke(new Action(() =>
            {
                SetAdditionalPropertiesValidationContext(validationContext);
            }), DispatcherPriority.Normal);
        }

        private void UpdateModelContextTask(object state)
        {
            // Only the caller that switches isUpdating from 0 to 1 builds a context; a concurrent
            // call sees 1 and returns without building.
            if (Interlocked.CompareExchange(ref isUpdating, 1, 0) == 0)
            {
                try
                {
                    var validationContextBuilder = new AppliedTaskRegistrationValidationContextBuilder();
                    var context = validationContextBuilder.BuildContext(ViewModel.service, (int)state);
                    UpdateModelContext(context);
                }
                catch (Exception ex)
                {
                    // The error is logged under the Presentation category and then rethrown on the
                    // UI thread; the finally block resets the flag in this case too.
                    WinNccLogger.WriteError(ex, "Presentation");
                    DispatchError(ex);
                }
                finally
                {
                    Interlocked.Exchange(ref isUpdating, 0);
                }
            }
        }
    }
}
