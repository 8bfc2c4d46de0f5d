/*
 * Holds the editable settings of one network for a wizard step and reports changes and validation
 * to data bindings through INotifyPropertyChanged and IDataErrorInfo. Name, description, the
 * main-network flag and the owning gate coordinator id are read and written directly on a
 * NetworkDto. The number, gateway flag and coordinator name are kept in separate fields. Assigning
 * a new NetworkDto carries over a coordinator id or non-empty description already entered, then
 * copies the new dto's number into the local field. Setters raise PropertyChanged through Notify,
 * and the event's handler list is updated with an atomic compare-and-swap loop.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    /// <summary>
    /// Базовый контекст настройки парметров сети.
    /// </summary>
    public class NetworkInteractionWizardContextBase : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Поля

        private string gateCoordinatorName;
        private bool isGateway;
        private NetworkDto networkDto;
        private int? networkNumber;
        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Resolved from the ModelsFactory Unity container as each instance is created, before the
        /// constructor body runs.
        /// </summary>
        private IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        #endregion

        #region Конструкторы

        public NetworkInteractionWizardContextBase()
        {
            // The NetworkDto setter ignores null, so the delegating properties keep a non-null
            // target as long as the factory returns one.
            networkDto = ModelsFactory.Create<NetworkDto>();
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Описание сети.
        /// </summary>
        public string Description
        {
            get
            {
                return networkDto.Description;
            }

            set
            {
                networkDto.Description = value;
                Notify();
            }
        }

        /// <summary>
        /// Сообщение об ошибке объекта.
        /// </summary>
        public string Error
        {
            get
            {
                // The object-level error is always empty, so validation is reported per property
                // through the indexer only.
                return string.Empty;
            }
        }

        /// <summary>
        /// Имя устройства шлюзового координатора.
        /// </summary>
        public string GateCoordinatorName
        {
            get
            {
                return gateCoordinatorName;
            }

            set
            {
                gateCoordinatorName = value;
                Notify();
            }
        }

        /// <summary>
        /// Признак: является ли сеть шлюзом.
        /// </summary>
        public bool IsGateway
        {
            get
            {
                return isGateway;
            }

            set
            {
                isGateway = value;
                Notify();
            }
        }

        /// <summary>
        /// Признак: является ли сеть основной.
        /// </summary>
        public bool IsMainNetwork
        {
            get
            {
                return networkDto.IsOwnNetwork;
            }

            set
            {
                networkDto.IsOwnNetwork = value;
                // Bindings are told to re-read GateCoordinatorName and the property named
                // TrustedGateCoordinatorName, but no notification is raised for IsMainNetwork
                // itself.
                this.Notify(() => GateCoordinatorName);
                Notify("TrustedGateCoordinatorName");
            }
        }

        /// <summary>
        /// Имя сети.
        /// </summary>
        public string Name
        {
            get
            {
                return networkDto.Name;
            }

            set
            {
                networkDto.Name = value;
                Notify();
            }
        }

        /// <summary>
        /// Данные сети.
        /// </summary>
        public NetworkDto NetworkDto
        {
            get
            {
                return networkDto;
            }

            set
            {
                // A null assignment is ignored and the previous dto stays in place.
                if (value != null)
                {
                    // Values already entered in this context win over the incoming dto. A set
                    // coordinator id and a non-empty description are copied onto it before it
                    // replaces the current one, while an empty description lets the incoming one
                    // stand.
                    if (OwnGateCoordinatorId != null)
                    {
                        value.OwnGateCoordinator = OwnGateCoordinatorId;
                    }

                    if (!string.IsNullOrEmpty(Description))
                    {
                        value.Description = Description;
                    }

                    networkDto = value;
                    // Number lives in its own field, so it is copied here. This raises
                    // PropertyChanged for Number only, not for Name, Description or other values
                    // now read from the new dto. Later changes to Number are not written back to
                    // the dto.
                    Number = networkDto.Number;
                }
            }
        }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int? Number
        {
            get
            {
                return networkNumber;
            }

            set
            {
                networkNumber = value;
                Notify();
            }
        }

        /// <summary>
        /// Идентификатор ШКО к которому прикреплен.
        /// </summary>
        public int? OwnGateCoordinatorId
        {
            get
            {
                return networkDto.OwnGateCoordinator;
            }

            set
            {
                networkDto.OwnGateCoordinator = value;
                Notify();
            }
        }

        #endregion

        #region Индексаторы

        public string this[string columnName]
        {
            get
            {
                // Only Name is validated. Any other column, a null or empty name, or a name of up
                // to 254 characters returns null, meaning valid. A 255-character name returns the
                // resource message.
                if (columnName == "Name")
                {
                    if (!string.IsNullOrEmpty(Name) && Name.Length > 254)
                        return Resources.NetworkNameLengthCantExceed254Symbols;
                }

                return null;
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a plain Notify() in a setter
        /// raises the event for that property.
        /// </summary>
        protected void Notify([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Nothing is raised when no handler is attached.
            if (this.propertyChanged != null)
            {
                this.propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a bare member access works: () => GateCoordinatorName yields
            // "GateCoordinatorName". Any other body, such as a method call, throws
            // ArgumentException carrying the expression text.
            var me = propertyExpression.Body as MemberExpression;
            if (me == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            this.Notify(me.Member.Name);
        }

        #endregion

        #region События

        /// <summary>
        /// Событие изменения свойств экземпляра.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler current = this.propertyChanged;
                // Lock-free subscribe: builds a combined delegate from the snapshot and swaps it
                // in only if the field still holds that snapshot. If another thread changed it
                // meanwhile, CompareExchange returns the newer value and the loop retries with it,
                // so concurrent subscriptions are not lost.
                do
                {
                    original = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, updated, original);
                }
                while (current != original);
            }
            remove
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler current = this.propertyChanged;
                // Same retry loop for unsubscribing, using Delegate.Remove. Removing a handler
                // that is not attached leaves the list unchanged.
                do
                {
                    original = current;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, updated, original);
                }
                while (current != original);
            }
        }

        #endregion
    }
}
