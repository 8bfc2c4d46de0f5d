using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Contracts.Runtime.ImplicitInclusion;

namespace Lantevan.WinNcc.Contracts.Settings
{
	/// <summary>
	/// Базовый класс для секций настроек.
	/// </summary>
	// !!! РАЗМЕР КЛАССА ДЛЯ СЕРИАЛИЗАЦИИ НЕ ДОЛЖЕН ПРЕВЫШАТЬ 1КБ !!!
	[KnownType(typeof(SecuritySettingsSection))]
	[KnownType(typeof(ObjectOptionsSection))]
	[KnownType(typeof(JournalOptionsSection))]
	[KnownType(typeof(AppliedTasksSettingsSection))]
	[KnownType(typeof(ConnectionManagerSettingsSection))]
	[KnownType(typeof(ConnectionTypeSettingsSection))]
	[KnownType(typeof(TransportCalculatorSettingsSection))]
	[KnownType(typeof(NetworkManagerSettingsSection))]
	[KnownTypesProvider(typeof(SettingsSectionKnownTypeProvider))]
	[DataContract(Namespace = "http://winncc.lantevan.ru")]
	[Serializable]
	public abstract class SettingsSection : INotifyPropertyChanged, IDeserializationCallback
	{
		/// <summary>
		/// This flag is not a data member. Initialize runs from the constructor, from Load and from
		/// OnDeserialization, and the flag keeps the dirty-tracking handler subscribed only once.
		/// </summary>
		private bool isInitialized;

		/// <summary>
		/// NonSerialized keeps IsDirty out of binary serialization, and it is not a DataMember
		/// either, so it is always false after deserialization.
		/// </summary>
		[NonSerialized]
		private bool isDirty;

		/// <summary>
		/// Обработчик событий на изменение свойств.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Инициализирует экземпляр класса.
		/// </summary>
		protected SettingsSection()
		{
			this.Initialize();
		}

		/// <summary>
		/// Признак того, что были внесены изменения в настройки или нет
		/// </summary>
		[XmlIgnore]
		public bool IsDirty
		{
			get
			{
				return this.isDirty;
			}
			// Notifies even when the value does not change.
			set
			{
				this.isDirty = value;
				this.Notify("IsDirty");
			}
		}

		/// <summary>
		/// Тип настроек
		/// </summary>
		[XmlIgnore]
		[DataMember]
		public SettingsType SettingsType { get; private set; }

		/// <summary>
		/// Признак, указывающий хранить ли настройки в собственном хранилище или в хранилище NCC
		/// </summary>
		[XmlIgnore]
		public virtual bool UseOwnStorage
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Инициализация объекта.
		/// </summary>
		public void Initialize()
		{
			if (!this.isInitialized)
			{
				this.isInitialized = true;

				// Any notified change marks the section dirty; the name check stops an IsDirty
				// notification from marking it again.
				this.PropertyChanged += (sender, args) =>
				{
					if (args.PropertyName != "IsDirty")
						this.IsDirty = true;
				};

				// The type is taken from a SettingsTypeAttribute declared on the concrete type
				// itself, with inherit set to false. With no attribute, the enum's default value
				// is used.
				this.SettingsType = this.GetType()
					.GetCustomAttributes(typeof(SettingsTypeAttribute), false)
					.OfType<SettingsTypeAttribute>()
					.Select(attr => attr.SettingsType)
					.FirstOrDefault();
			}
		}

		/// <summary>
		/// Загрузить данные из внешнего хранилища с последующей инициализацией
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		public void Load()
		{
			// Only sections whose UseOwnStorage returns true may call this. Such sections must
			// also override LoadProtected and SaveProtected, whose base versions throw
			// NotSupportedException.
			if (!this.UseOwnStorage)
				throw new InvalidOperationException(Resources.FollowingMethodCanBeInvokedOnlyWhenUseOwnStorageIsTrue);

			// Order matters: loading assigns properties whose notifications set IsDirty, so the
			// flag is cleared only after loading and Initialize.
			this.LoadProtected();
			this.Initialize();
			this.IsDirty = false;
		}

		/// <summary>
		/// Процесс сохранения данных во внешнее хранилище
		/// </summary>
		/// <exception cref="InvalidOperationException" />
		public void Save()
		{
			if (!this.UseOwnStorage)
				throw new InvalidOperationException(Resources.FollowingMethodCanBeInvokedOnlyWhenUseOwnStorageIsTrue);

			// If SaveProtected throws, IsDirty is left unchanged.
			this.SaveProtected();
			this.IsDirty = false;
		}

		void IDeserializationCallback.OnDeserialization(object sender)
		{
			this.OnDeserialization();
		}

		/// <summary>
		/// При переопределении производит выполнение действий загрузки настроек из внешнего хранилища
		/// <see cref="Load" />
		/// </summary>
		/// <exception cref="System.NotSupportedException" />
		protected virtual void LoadProtected()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Уведомление об изменении свойства
		/// </summary>
		/// <param name="propertyName">Имя свойства</param>
		protected void Notify([CallerMemberName] string propertyName = null)
		{
			var eventHandler = this.PropertyChanged;
			if (eventHandler != null)
				eventHandler(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Уведомление об изменении свойства
		/// </summary>
		/// <typeparam name="T">Тип свойства</typeparam>
		/// <param name="propertyExpression">Выражение для получения информации о свойстве</param>
		protected void Notify<T>(Expression<Func<T>> propertyExpression)
		{
			var memberExpression = propertyExpression.Body as MemberExpression;
			if (memberExpression == null)
				throw new ArgumentException(propertyExpression.Body.ToString());

			this.Notify(memberExpression.Member.Name);
		}

		/// <summary>
		/// Действия, которые будут выполнены, после того как данные будут восстановлены при десериализации
		/// </summary>
		protected virtual void OnDeserialization()
		{
			// Overrides should call this base method so dirty tracking and SettingsType are set up
			// after deserialization.
			this.Initialize();
		}

		/// <summary>
		/// При переопределении, производит выполнение действий по сохранению настроект во внешнее хранилище
		/// <seealso cref="Save" />
		/// </summary>
		/// <exception cref="System.NotSupportedException" />
		protected virtual void SaveProtected()
		{
			throw new NotSupportedException();
		}
	}
}
