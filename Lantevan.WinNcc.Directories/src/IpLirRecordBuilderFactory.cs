using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Фабрика для формирования коллекции строителей записей для iplir.
	/// </summary>
	public static class IpLirRecordBuilderFactory
	{
		/// <summary>
		/// Кэш инстансов строителей записей для iplir.
		/// </summary>
		private static readonly Dictionary<Tuple<DomainModel, FirewallType?>, IIpLirRecordBuilder[]> buildersCache;

		/// <summary>
		/// Инициализация полей класса.
		/// </summary>
		static IpLirRecordBuilderFactory()
		{
			// Получение всех типов, реализующих интерфейс IIpLirRecordBuilder из текущей сборки.
			var builderTypes = typeof(IIpLirRecordBuilder).Assembly.GetTypes()
				.Where(item => typeof(IIpLirRecordBuilder).IsAssignableFrom(item) && !item.IsAbstract && item.IsDefined(typeof(IpLirBuilderAttribute), false))
				.ToList();
			// One instance is created per key, so a type carrying several attributes gets a
			// separate instance under each key; builders sharing a key end up together in one
			// array.
			buildersCache = builderTypes.SelectMany(type =>
				GetBuilderKeys(type).Select(x => new { key = x, instance = (IIpLirRecordBuilder)Activator.CreateInstance(type) }))
				.GroupBy(item => item.key)
				.ToDictionary(group => group.Key, group => group.Select(item => item.instance).ToArray());
		}

		/// <summary>
		/// Получение коллекции строителей записей для iplir по указанному типу сетевого
		/// элемента и типу межсетевого экрана.
		/// </summary>
		/// <param name="nodeType">Тип сетевого элемента.</param>
		/// <param name="firewallType">Тип межсетевого экрана. null при отсутствии МЭ.</param>
		/// <returns>Коллекция строителей по указанному типу или пустая коллекция.</returns>
		public static IEnumerable<IIpLirRecordBuilder> GetBuilders(DomainModel nodeType, FirewallType? firewallType)
		{
			// Tuple compares by value, so a fresh key finds the cached entry; a null firewall type
			// is its own key, distinct from every FirewallType value.
			var key = new Tuple<DomainModel, FirewallType?>(nodeType, firewallType);
			// An unknown pair yields an empty sequence, never null or an exception; the cached
			// array itself is returned, so callers share it.
			return buildersCache.ContainsKey(key)
				? buildersCache[key]
				: Enumerable.Empty<IIpLirRecordBuilder>();
		}

		/// <summary>
		/// Получить ключ словаря по указанному атрибуту строителя записи для iplir.
		/// </summary>
		/// <param name="attribute">Атрибут идентифицирующий строитель записи для iplir.</param>
		/// <returns>Ключ словаря.</returns>
		private static Tuple<DomainModel, FirewallType?> GetBuilderKey(IpLirBuilderAttribute attribute)
		{
			return new Tuple<DomainModel, FirewallType?>(attribute.NodeType, attribute.FirewallType);
		}

		/// <summary>
		/// Получить коллекцию ключей словаря для переданного строителя записей для iplir.
		/// </summary>
		/// <param name="type">Тип строителя записи для iplir.</param>
		/// <returns>Коллекция ключей словаря.</returns>
		private static List<Tuple<DomainModel, FirewallType?>> GetBuilderKeys(Type type)
		{
			// Only attributes declared on the type itself count, because inherit is false,
			// matching the filter used in the static constructor.
			var attributes = type.GetCustomAttributes(typeof(IpLirBuilderAttribute), false).OfType<IpLirBuilderAttribute>().ToList();
			var keys = attributes.Select(x => GetBuilderKey(x)).ToList();
			return keys;
		}
	}
}
