namespace Lantevan.WinNcc.KcaNotification
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;

	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.KcaNotification.Attributes;

	using Unity;

	/// <summary>
	/// Фабрика обработчиков событий УКЦ.
	/// </summary>
	public class KcaEventProcessorFactory : IKcaEventProcessorFactory
	{
		/// <summary>
		/// Словарь сопоставляющий тип информации с типом обработчика соответствующему этому типу информации.
		/// </summary>
		private static readonly IDictionary<InformationType, Type> processors = new Dictionary<InformationType, Type>();

		/// <summary>
		/// Инициализирует экземпляр типа <see cref="KcaEventProcessorFactory"/>
		/// </summary>
		/// <param name="container">Контейнер.</param>
		public KcaEventProcessorFactory(IUnityContainer container)
		{
			// The container resolves each processor type, so constructor dependencies such as
			// envelope wrappers come from its registrations.
			this.container = container;
		}

		/// <summary>
		/// Создает экземпляр <see cref="IKcaEventProcessor"/> исходя из типа информации.
		/// </summary>
		/// <param name="informationType">InformationType.</param>
		/// <returns>Обработчик события.</returns>
		public IKcaEventProcessor Create(InformationType informationType)
		{
			// An information type with no attributed processor gives null, so callers must handle
			// a null result.
			if (processors.ContainsKey(informationType))
			{
				// A new instance is resolved on every call, and the type comes from a map filled
				// once for the whole process.
				return container.Resolve(processors[informationType]) as IKcaEventProcessor;
			}

			return null;
		}

		/// <summary>
		/// Контейнер.
		/// </summary>
		private readonly IUnityContainer container;

		/// <summary>
		/// Фабрика обработчиков событий УКЦ.
		/// </summary>
		static KcaEventProcessorFactory()
		{
			// Загрузка всех типов находящихся в библиотеке Lantevan.WinNcc.KcaNotification, реализующих интерфейс IKcaEventProcessor.
			var assembly = Assembly.GetAssembly(typeof(KcaEventProcessorBase));
			// Only concrete use matters here: abstract subclasses without the attribute, such as
			// Kc2KcaEventProcessor, are filtered out, and only this one assembly is scanned.
			var types =
				assembly.GetTypes()
					.Where(
						x =>
						x.IsSubclassOf(typeof(KcaEventProcessorBase))
						&& x.GetCustomAttributes(typeof(KcaInformationTypeToEventProcessorAttribute), true)
							.OfType<KcaInformationTypeToEventProcessorAttribute>()
							.Any())
					.ToList();

			// Делаем выборку атрибутов KcaInformationTypeToEventProcessorAttribute
			// и строим словарь на основе выборки.
			processors =
				types.SelectMany(
						type => type.GetCustomAttributes(typeof(KcaInformationTypeToEventProcessorAttribute), true).OfType<KcaInformationTypeToEventProcessorAttribute>(),
						(type, attribute) => new { Type = type, attribute.InformationType })
					.ToDictionary(mapping => mapping.InformationType, mapping => mapping.Type);
		}
	}
}
