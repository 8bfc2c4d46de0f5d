namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.Templates;

    /// <summary>
    /// Предсоставляет модель представления секции шаблона
    /// </summary>
    public class TemplateSectionViewModel : BaseViewModel<TemplateSection>
    {
        /// <summary>
        /// Задает экземпляр класса модели представления секции шаблона
        /// </summary>
        /// <param name="context">Контекст представления</param>
        public TemplateSectionViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            // The view model is dirty while the context's proxy reports any changed property.
            this.CheckIsDirty = () => Context.ChangedProperties.Any();
        }

        /// <summary>
        /// Уведомляет об изменении свойств
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected override void Notify([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Every notified name is recorded as changed, so raising Notify alone marks the
            // section dirty.
            ChangedProperties.Add(propertyName);
            base.Notify(propertyName);
        }

        /// <summary>
        /// Уведомляет об изменении выражения формата свойства
        /// </summary>
        /// <param name="propertyExpression">Выражение формата свойства</param>
        protected override void Notify<T>(System.Linq.Expressions.Expression<Func<T>> propertyExpression)
        {
            var memberExpression = propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            if (memberExpression == null)
            {
                // Only member-access lambdas such as () => this.Name are accepted.
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            // This name is added once here and again by the string overload it calls, so it
            // appears twice.
            ChangedProperties.Add(memberExpression.Member.Name);
            this.Notify(memberExpression.Member.Name);
        }
    }
}
