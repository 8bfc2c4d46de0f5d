using System;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using Unity;

namespace Lantevan.WinNcc.Edm.Factories
{
	/// <summary>
	/// Фабрика DNS-зон
	/// </summary>
	public class DnsZoneFactory
	{
		private const int NameMaxLength = 255;
		private const int NameMinLength = 1;
		private readonly IEntityRepository repository;

		[InjectionConstructor]
		public DnsZoneFactory (IEntityRepository repository)
		{
			this.repository = repository;
		}

		/// <summary>
		/// Создать DNS-зону
		/// </summary>
		/// <param name="name">Имя</param>
		/// <param name="segment">DNS-сегмент</param>
		public DnsZone Create (string name, DnsSegment segment)
		{
			// Emptiness is checked first because ValidateNameLength reads name.Length and would
			// fail on a null name.
			ValidateEmptiness(name);
			ValidateNameLength(name);
			ValidateNameFormat(name);
			// Uniqueness is checked last, so the repository is queried only for names that passed
			// the local checks.
			ValidateNameUniqueness(name);
			var zone = new DnsZone { Name = name, DnsSegment = segment };
			// Add followed by Save persists the zone at once, and the returned object is the
			// instance that was saved.
			repository.Add(zone);
			repository.Save();
			return zone;
		}

		/// <summary>
		/// Проверяет, не является ли имя DNS-зоны пустым
		/// </summary>
		/// <param name="name">Имя DNS-зоны</param>
		/// <exception cref="BusinessRuleException">Имя DNS-зоны не должно быть пустым</exception>
		private static void ValidateEmptiness (string name)
		{
			if (String.IsNullOrEmpty(name))
			{
				throw new BusinessRuleException(Resources.DnsZoneEmptyName);
			}
		}

		/// <summary>
		/// Проверяет соотвествие формату имени DNS-зоны
		/// </summary>
		/// <param name="name">Имя DNS-зоны</param>
		/// <exception cref="BusinessRuleException">Имя DNS-зоны не должно содержить символы,
		/// отличные от символов алфавита, цифр, точки, дефиса и символа подчеркивания</exception>
		private static void ValidateNameFormat (string name)
		{
			if (!Core.Validation.DnsZoneValidator.Validate(name))
			{
				throw new BusinessRuleException(Resources.DnsZoneBadNameFormat);
			}
		}

		/// <summary>
		/// Проверяет, подходит ли длина имени DNS-зоны
		/// </summary>
		/// <param name="name">Имя DNS-зоны</param>
		/// <exception cref="BusinessRuleException">Длина имени DNS-зоны должна быть от 1 до 255</exception>
		private static void ValidateNameLength (string name)
		{
			// Empty and null names are rejected earlier, so in practice only names longer than 255
			// characters fail here.
			if (name.Length > NameMaxLength || name.Length < NameMinLength)
			{
				// The message is formatted with the bounds 1 and 255.
				throw new BusinessRuleException(Resources.DnsZoneWrongNameLength, NameMinLength, NameMaxLength);
			}
		}

		/// <summary>
		/// Проверяет, не существует ли DNS-зоны с введенным именем
		/// </summary>
		/// <param name="name">Имя DNS-зоны, полученное от пользователя</param>
		/// <exception cref="BusinessRuleException">Не должно существовать DNS-зоны с таким же именем</exception>
		private void ValidateNameUniqueness (string name)
		{
			if (repository.SuchDnsZoneExists(name))
			{
				throw new BusinessRuleException(Resources.DnsZoneWithSuchNameAlreadyExists);
			}
		}
	}
}
