namespace Lantevan.WinNcc.ServiceLocation
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity;
    using Unity;
    using Microsoft.Practices.Unity.Configuration;

    /// <summary>
    /// Сервис-локатор для получения сервисов через UnityContainer.
    /// Контейнер содержит в себе все используемые в процессе объекты и позволяет
    /// получать экземпляры зарегистрированных в нем типов в процессе исполнения приложения по
    /// интерфейсам с помощью метода <see cref="IUnityContainer.Resolve{TService}()"/>.
    /// Регистрация типов происходит с помощью файла конфигурации приложения.
    /// </summary>
    public static class ServiceLocator
    {
        #region Конструкторы
        /// <summary>
        /// Статический конструктор <see cref="ServiceLocator"/>.
        /// </summary>
        static ServiceLocator()
        {
            // Runs once per AppDomain before first use, so Current is never null after the type is
            // touched.
            Current = CreateCurrentInstance();
        }
        #endregion

        #region Методы
        /// <summary>
        /// Заново создать локатор сервисов.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        internal static void Reinitialize()
        {
            //// https://social.msdn.microsoft.com/Forums/vstudio/en-US/2c562164-fad6-471d-a686-ae6cbcf60f93/enterpriselibraryconfigurationerror-attempt-to-use-a-disposed-unitycontainer?forum=patternspracticesdp
            //// http://stackoverflow.com/questions/6099671/enterpriselibraryconfigurationerror-attempt-to-use-a-disposed-unitycontainer
            Current.Dispose();

            // Dispose runs before the replacement is built, so between the two statements Current
            // refers to a disposed container; the Synchronized attribute only serialises callers
            // of this method, not readers of Current.
            Current = CreateCurrentInstance();
        }

        private static IUnityContainer CreateCurrentInstance()
        {
            // The Enterprise Library core extension is added before configuration is loaded, so
            // its registrations are in place when configured mappings are applied.
            var locator = new UnityContainer().AddNewExtension<EnterpriseLibraryCoreExtension>();

            // http://stackoverflow.com/questions/6096191/unity-failing-to-resolve-dependency/6099500#6099500
            var unitConfigurationSection =
                (UnityConfigurationSection)System.Configuration.ConfigurationManager.GetSection("unity");

            if (unitConfigurationSection != null)
            {
                // LoadConfiguration is called only when a "unity" section exists, so an
                // application without one still gets a container with just the Enterprise Library
                // core extension.
                locator = locator.LoadConfiguration();
            }

            return locator;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Получить локатор сервисов для получения экземпляров конкретных объектов из контейнера.
        /// </summary>
        public static IUnityContainer Current { get; private set; }
        #endregion
    }
}
