using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляет обновление ПО.
	/// </summary>
	public class SoftwareUpdate : DomainObject<SoftwareUpdate>, INccEntity2, IEntityWithComplexRemovalLogic2
	{
		private int softwareUpdateType;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SoftwareUpdate" />.
		/// </summary>
		public SoftwareUpdate(SoftwareUpdateType softwareUpdateType) : this(softwareUpdateType, String.Empty, String.Empty) { }

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="SoftwareUpdate" />.
		/// </summary>
		/// <param name="name">Имя зашифрованного файла обновления ПО</param>
		/// <param name="version">Версия ткущей базы данных после обновления</param>
		public SoftwareUpdate(SoftwareUpdateType softwareUpdateType, string name, string version) : this()
		{
			this.SoftwareUpdateType = softwareUpdateType;
			this.Name = name;
			this.Version = version;
		}
		
		public SoftwareUpdate() { EntityStateEntry = new Lantevan.WinNcc.Edm.EventDataManagement.EntityStateEntry(); }

		/// <summary>
		/// Получает или задает дату загрузки обновления.
		/// </summary>
		public virtual DateTime? DateUpdated { get; set; }
		
		/// <summary>
		/// Получает или задает имя зашифрованного файла обновления ПО.
		/// </summary>
		public virtual string Name { get; set; }

		/// <summary>
		/// The type of the software update: client software or distribution software.
		/// </summary>
		/// <value>The type of the software update.</value>
		public virtual SoftwareUpdateType SoftwareUpdateType
		{
			get { return (SoftwareUpdateType)this.softwareUpdateType; }
			set { this.softwareUpdateType = (int)value; }
		}

		/// <summary>
		/// Получает или задает версию ткущей базы данных после обновления.
		/// </summary>
		public virtual string Version { get; set; }

		/// <summary>
		/// Получает состояние объекта.
		/// </summary>
        public virtual EventDataManagement.EntityStateEntry EntityStateEntry { get; protected set; }

		/// <summary>
		/// Deletion also removes the stored update context for this type and version from the file
		/// system.
		/// </summary>
		void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository)
		{
			var store = new SoftwareUpdateStore(new Lantevan.WinNcc.Contracts.FileManager());
			store.DeleteContext(this.SoftwareUpdateType, this.Version);
		}
	}
}
