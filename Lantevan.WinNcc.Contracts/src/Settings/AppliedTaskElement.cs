using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Settings
{
/// <summary>
/// Класс, соответствующий прикладной задаче в настройках приложения.
/// </summary>
/// <remarks>
/// Класс содержит следующие свойства:
/// - номер прикладной задачи;
/// - флаг, показывающий отправлять ли данную задачу на сервер;
/// - символ, которым будет помечаться сообщение от этой задачи на сервере;
/// - идентификатор значения в реестре Windows.
/// </remarks>
// !!! РАЗМЕР КЛАССА ДЛЯ СЕРИАЛИЗАЦИИ НЕ ДОЛЖЕН ПРЕВЫШАТЬ 1КБ !!!
// ReSharper disable once InconsistentNaming
	[Serializable]
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	public class AppliedTaskElement : INotifyPropertyChanged
	{
		/// <summary>
		/// Свойства в случае если AppliedTaskRegistrationInfo равен SEPARATECOLUMNSCHECKADDITIONALPROPERTIES
		/// то здесь хранятся свойства ввиде AppliedTaskRegistrationPropertyName и значение BaseMetadata
		/// </summary>
        private IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> additionalProperties;

        /// <summary>
        /// Обработчик событий на изменение свойств.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IsActive carries no DataMember, so it is not part of the data contract. Only members
        /// marked DataMember are written.
        /// </summary>
        private bool isActive = true;
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                this.isActive = value;
                this.Notify();
            }
        }

        private bool isEnabled;

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            this.isActive = true;
        }

        private char? specialSymbol;
        /// <summary>
        /// Инициализирует экземпляр класса.
        /// </summary>
        /// <param name="taskCode">
        /// Номер прикладной задачи (см. <see cref="AppliedTaskNumber" />).
        /// </param>
        public AppliedTaskElement(AppliedTaskNumber taskCode)
        {
            // TaskCode can be set only here. Its setter raises PropertyChanged, but no handler can
            // be attached yet, so no event goes out.
            this.TaskCode = taskCode;
        }

		/// <summary>
		/// Некоторые свойства в случае если необходимо.
		/// </summary>
		[DataMember]
        public IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> AdditionalProperties
		{
			get
			{
				return this.additionalProperties;
			}
			set
			{
                // The dictionary is kept by reference and may be null. Adding or changing entries
                // inside it raises no notification; only assigning a new dictionary does.
                this.additionalProperties = value;
				this.Notify();
			}
		}

        /// <summary>
        /// Показывает отправлять ли задачу на сервер.
        /// </summary>
        [DataMember]
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                // Each setter notifies on every assignment, even when the value is unchanged.
                this.isEnabled = value;
                this.Notify();
            }
        }

        /// <summary>
        /// Специальный символ для отправки в протокол.
        /// </summary>
        [DataMember]
        public char? SpecialSymbol
        {
            get
            {
                return this.specialSymbol;
            }

            set
            {
                this.specialSymbol = value;
                this.Notify();
            }
        }

        /// <summary>
        /// Номер прикладной задачи (см. <see cref="AppliedTaskNumber" />).
        /// </summary>
        [DataMember]
        public AppliedTaskNumber TaskCode
        {
            get
            {
                return this.taskCode;
            }

            private set
            {
                this.taskCode = value;
                this.Notify();
            }
        }

        private AppliedTaskNumber taskCode;

        private char? value;
        /// <summary>
        /// Идентификатор значения в реестре Windows.
        /// </summary>
        [DataMember]
        public char? Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
                this.Notify();
            }
        }

        /// <summary>
        /// CallerMemberName supplies the name of the calling property, so setters call Notify()
        /// with no argument.
        /// </summary>
        private void Notify([CallerMemberName] string propertyName = null)
        {
            // The handler is read into a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null call.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Notify<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a member access such as () => IsEnabled is accepted; any other body throws
            // ArgumentException carrying the expression text.
            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(propertyExpression.Body.ToString());
            }

            this.Notify(memberExpression.Member.Name);
        }
    }
}
