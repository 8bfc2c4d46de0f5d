using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    /// <summary>
    /// Базовый класс параметров развертывания начальной схемы.
    /// </summary>
    public abstract class DeploymentSettingsBase : IDeploymentSettings
    {
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="DeploymentSettingsBase"/>.
        /// </summary>
        /// <param name="context">Контекст развертывания начальной схемы.</param>
        protected DeploymentSettingsBase(InitialNetworkDeploymentContext context)
        {
            this.DeploymentContext = context;
        }

        /// <summary>
        /// Событие изменения значения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Контекст развертывания начальной схемы.
        /// </summary>
        public InitialNetworkDeploymentContext DeploymentContext { get; private set; }

        /// <summary>
        /// Обновление вычисляемых значений; у базового класса их нет.
        /// </summary>
        public virtual void UpdateComputedValues()
        {
        }

        /// <summary>
        /// Оповещает об изменении свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void Notify(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Оповещает об изменении свойства, заданного выражением вида <c>() =&gt; this.Property</c>.
        /// </summary>
        protected void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            this.Notify(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}
