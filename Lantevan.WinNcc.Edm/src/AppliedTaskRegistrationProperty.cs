using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.AppliedTaskValidationRules;
using Lantevan.WinNcc.Edm.Entities.Interfaces;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Свойство в регистрации исполняемой задачи.
    /// </summary>
    public class AppliedTaskRegistrationProperty : DomainObject<AppliedTaskRegistrationProperty>, INccEntity2, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithUpdateNetworkExportStatusLogic2
    {
        /// <summary>
        /// Stored only through SetValue, so a value that fails validation never gets written here.
        /// </summary>
        private string value;
        /// <summary>
        /// The name is kept as an int backing field and cast to and from the enum by the Name
        /// property.
        /// </summary>
        private int name;
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskRegistrationProperty" />.
        /// </summary>
        /// <param name="propertyName"> Имя свойства. </param>
        /// <param name="registration"> Регистрация задачи. </param>
        protected internal AppliedTaskRegistrationProperty(AppliedTaskRegistrationPropertyName propertyName, AppliedTaskRegistration registration) : this()
        {
            this.Name = propertyName;
            this.AppliedTaskRegistration = registration;
        }
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskRegistrationProperty" />
        /// для создания прокси.
        /// </summary>
        protected AppliedTaskRegistrationProperty()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }
        /// <summary>
        /// Регистрация задачи.
        /// </summary>
        public virtual AppliedTaskRegistration AppliedTaskRegistration { get; protected set; }
        /// <summary>
        /// Имя свойства.
        /// </summary>
        public virtual AppliedTaskRegistrationPropertyName Name
        {
            get { return (AppliedTaskRegistrationPropertyName)this.name; }
            set { this.name = (int)value; }
        }
        /// <summary>
        /// Значение свойства.
        /// </summary>
        public virtual string Value
        {
            get { return value; }
        }
        /// <summary>
        /// Состояние объекта.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
        /// <summary>
        /// Задает значение свойства.
        /// </summary>
        /// <param name="newValue"> Новое значение свойства. </param>
        /// <param name="repository"> Репозиторий сущностей. </param>
        public virtual void SetValue(string newValue, IEntityRepository repository)
        {
            // The rule is looked up by the applied task's code; with no registration or no task it
            // stays null, which the overload accepts only for ExpirationDateTime.
            IAppliedTaskValidationRule rule = null;
            if (this.AppliedTaskRegistration != null && this.AppliedTaskRegistration.AppliedTask != null)
            {
                rule = ServiceLocator.Current.GetAppliedTaskValidationRule(this.AppliedTaskRegistration.AppliedTask.Code);
            }
            this.SetValue(newValue, repository, rule);
        }
        /// <summary>
        /// Задает значение свойства.
        /// </summary>
        /// <param name="newValue"> Новое значение свойства. </param>
        /// <param name="repository"> Репозиторий сущностей. </param>
        /// <param name="rule"> Правило проверки значений параметров <paramref name="newValue"/> для свойства <see cref="Name"/>. Если правило не задано, значение <see cref="Name"/> должно быть <see cref="AppliedTaskRegistrationPropertyName.ExpirationDateTime"/>. </param>
        /// <exception cref="ArgumentNullException"> Значение свойств <paramref name="rule"/> и <see cref="AppliedTaskRegistrationProperty.AppliedTaskRegistration"/> не может быть null. </exception>
        /// <exception cref="ArgumentException"> <paramref name="newValue"/> недопустимо. </exception>
        public virtual void SetValue(string newValue, IEntityRepository repository, IAppliedTaskValidationRule rule)
        {
            // Without a rule only ExpirationDateTime may be set; every other property name
            // requires a validation rule, so a null rule is rejected before any state is touched.
            if (rule == null && this.Name != AppliedTaskRegistrationPropertyName.ExpirationDateTime)
            {
                throw new ArgumentNullException("rule", Properties.Resources.AppliedTaskValidationRuleIsNotDefined);
            }
            // The registration is checked here because validation reads its network node and it is
            // marked as modified after the value is stored.
            if (this.AppliedTaskRegistration == null)
            {
                throw new ArgumentNullException(Properties.Resources.AppliedTaskRegistrationPropertyCannotBeNull);
            }
            // Validation runs before assignment, so a rejected value leaves the stored value and
            // the registration's state unchanged.
            var results = this.GetValidationResults(newValue, repository, rule);
            if (!results.HasErrors())
            {
                // The value is stored only on success, and the owning registration is marked as
                // modified rather than this property.
                this.value = newValue;
                this.AppliedTaskRegistration.EntityStateEntry.MarkAsModified(false);
            }
            else
            {
                // Only the first error message is reported, even when validation returns several.
                throw new ArgumentException(results.GetErrors().First().Message);
            }
        }
        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository repository)
        {
            // This assumes the registration and its node are set; it throws a
            // NullReferenceException otherwise.
            var registrationNetworkNode = this.AppliedTaskRegistration.NetworkNode;
            registrationNetworkNode.RequiresDictionaryUpdate();
            // A WorkAreas change also affects every own-network node linked to this one, so their
            // dictionaries are flagged as well.
            if (this.Name == AppliedTaskRegistrationPropertyName.WorkAreas)
            {
                var linkedNodes = repository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(registrationNetworkNode.Id, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged);

                foreach (var node in linkedNodes)
                {
                    node.RequiresDictionaryUpdate();
                }
            }
        }
        int? IEntityWithUpdateNetworkExportStatusLogic2.GetNetworkObjectId()
        {
            // Returns null when the property is not attached to a registration.
            return this.AppliedTaskRegistration != null ? (int?)this.AppliedTaskRegistration.NetworkNodeId : null;
        }
        private ValidationResults GetValidationResults(string newValue, IEntityRepository repository, IAppliedTaskValidationRule rule)
        {
            ValidationResults results;
            // Properties of own-network nodes are validated whenever a rule is given, while foreign-network nodes
            // validate only WorkAreas; any other foreign property passes with empty results.
            if (this.AppliedTaskRegistration.NetworkNode.Network.IsOwnNetwork ||
               (!this.AppliedTaskRegistration.NetworkNode.Network.IsOwnNetwork && this.Name == AppliedTaskRegistrationPropertyName.WorkAreas))
            {
                results = rule != null ? rule.Validate(repository, this.AppliedTaskRegistration, this.AppliedTaskRegistration.AppliedTask.Code, this.Name, newValue) : new ValidationResults();
            }
            else
            {
                results = new ValidationResults();
            }
            return results;
        }
    }
}
