using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow
{
	/// <summary>
	/// Механизм для управления настройками сервера.
	/// </summary>
	public class ServerSettingsManager : ISettingsManager, IDisposable
	{
		private readonly IEntityRepository repository;
	    private static readonly Dictionary<SettingsType, Type> SettingsTypes;

		/// <summary>
		/// Инициализировать статические ресурсы.
		/// </summary>
		static ServerSettingsManager()
		{
			// Each type marked with SettingsTypeAttribute is keyed by its SettingsType. Two types
			// with the same SettingsType make ToDictionary throw and fail type initialization.
			SettingsTypes = Assembly.GetAssembly(typeof(SettingsSection)).GetTypes()
				.Where(t => t.GetCustomAttributes(typeof(SettingsTypeAttribute), false).Any()) // Find all types where is declared SettingsTypeAttribute 
				.ToDictionary(k =>
					(k.GetCustomAttributes(typeof(SettingsTypeAttribute), false).First() as SettingsTypeAttribute).SettingsType, // SettingsType for dictionary key
					v => v); // Type  for dictionary value
	    }

		/// <summary>
		/// Конструктор менеджера.
		/// </summary>
		/// <param name="repository">Хранилище сущностей.</param>
		public ServerSettingsManager(IEntityRepository repository)
		{
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}

			this.repository = repository;
		}

		#region IDisposable Members

		/// <summary>
		/// Освободить занятые ресурсы.
		/// </summary>
		public void Dispose()
		{
			// The manager owns the repository passed in, and disposing the manager disposes it.
			if (repository != null)
			{
				repository.Dispose();
			}
		}

		#endregion

		#region ISettingsManager Members

		/// <summary>
		/// Загрузить настройки указанного типа.
		/// </summary>
		/// <param name="settingsType">Тип настроек.</param>
		/// <returns>Созданная секция настроек.</returns>
		public SettingsSection LoadSettings(SettingsType settingsType)
		{
			// The settings row id is the numeric value of the SettingsType enum.
			var settingEntity = repository.GetById<ServerSettings>((int)settingsType);
			if (settingEntity == null)
			{
				// объект не имеет стандартного конструктора (без параметров), по этой причине при десериализации падают ошибки
				// в этом случае мы должны самосоятельно создать объект и инициализировать его параметры значениями по умолчанию
				return (SettingsSection)Activator.CreateInstance(SettingsTypes[settingsType]);
			}
			
			var serializer = GetSerializer(settingsType);

			// Чтение их базы и раскодировка
			using (var stream = new MemoryStream())
			{
				// The writer is not disposed, because that would close the stream before it is
				// read. Flush pushes the text into the stream.
				var writer = new StreamWriter(stream);
				writer.Write(settingEntity.Settings);
				writer.Flush();

				// Rewind so ReadObject starts at the beginning of the written text.
				stream.Position = 0;

				// The as cast yields null if the deserialized object is not a SettingsSection.
				var result = serializer.ReadObject(stream) as SettingsSection;

				return result;
			}
		}

		/// <summary>
		/// Сохранить настройки 
		/// </summary>
		/// <param name="section">Секция настроек.</param>
		public void SaveSettings(SettingsSection section)
		{
			// section must not be null; its SettingsType selects both the row and the serializer.
			var settingsType = section.SettingsType;

			// читаем из хранилища существующую секцию
			var settings = repository.GetById<ServerSettings>((int) settingsType) ??
			               new ServerSettings { SettingsType = settingsType };

			var serializer = GetSerializer(settingsType);
			using (var stream = new MemoryStream())
			{
				serializer.WriteObject(stream, section);
				var reader = new StreamReader(stream);

				// Rewind after WriteObject so ReadToEnd returns the whole serialized document.
				stream.Position = 0;
				// сохраняем
				settings.Settings = reader.ReadToEnd();
			}

			// сохраняем настройки
			repository.Add(settings);
			// Add is called for both existing and newly created rows before saving.
			repository.Save();
		}

		/// <summary>
		/// Создать сериализатор для указанного типа.
		/// </summary>
		/// <param name="settingsType">Тип секции настроек.</param>
		/// <returns>Сериализатор для указанного типа.</returns>
		private static DataContractSerializer GetSerializer(SettingsType settingsType)
		{
			// A settingsType with no registered type throws KeyNotFoundException.
			return new DataContractSerializer(SettingsTypes[settingsType]);
		}

		#endregion
	}
}
