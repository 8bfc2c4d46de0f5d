using System.Windows;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.Factories
{
    /// <summary>
    /// фабрика создания объекта
    /// </summary>
    public static class ModelsFactory
    {
        /// <summary>
        /// The container exists before Initialize runs, so Create can already build types that
        /// Unity can construct without registrations.
        /// </summary>
        static ModelsFactory()
        {
            Container = new UnityContainer();
        }

        /// <summary>
        /// Переменная хранит текущий контейнер
        /// </summary>
        public static IUnityContainer Container
        {
            get;
            private set;
        }

        /// <summary>
        /// Задает свойства модели
        /// </summary>
        /// <param name="notificationProvider">Поставщик сообщений</param>
        /// <param name="service">Смарт-клиент.</param>
        public static void Initialize(IEventSource notificationProvider, IClientService service)
        {
            WinNccLogger.WriteDebug("ModelsFactory.Initialize started", "Infrastructure");
            // The generic type is inferred from the parameter, so the instances are registered as
            // IEventSource and IClientService. A second Initialize replaces the earlier instances.
            Container.RegisterInstance(notificationProvider);
            Container.RegisterInstance(service);
            WinNccLogger.WriteDebug("ModelsFactory.Initialize completed", "Infrastructure");
        }

        /// <summary>
        /// Создает экземпляр объекта нужного типа
        /// </summary>
        /// <typeparam name="T">Тип интерфейса создаваемой модели данных</typeparam>
        /// <returns>Экземпляр модели данных</returns>
        public static T Create<T>()
        {
            // Throws when Unity cannot build T, for example when an interface has no registration.
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Reinitialize container
        /// </summary>
        public static void Reinitialize()
        {
            // The new container is empty, so Initialize must run again before models that need the
            // event source or client service are created.
            Container.Dispose();
            Container = new UnityContainer();
        }
    }
}
