// Stand-in for Unity.Configuration's UnityConfigurationSection and LoadConfiguration (the configuration
// package of the old Microsoft.Practices.Unity is not served). It reads the program's "unity" section:
//   <unity><container><register type="Iface, Asm" mapTo="Impl, Asm" name="" /></container></unity>
// and applies each registration to the container.
namespace Microsoft.Practices.Unity.Configuration
{
    using System;
    using System.Configuration;
    using global::Unity;

    /// <summary>
    /// Секция конфигурации контейнера Unity.
    /// </summary>
    public class UnityConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("container")]
        public ContainerElement Container
        {
            get { return (ContainerElement)this["container"]; }
        }

        /// <summary>
        /// Применить регистрации секции к контейнеру.
        /// </summary>
        public IUnityContainer Configure(IUnityContainer container)
        {
            foreach (RegisterElement register in Container.Registrations)
            {
                var from = Type.GetType(register.TypeName, true);
                var to = string.IsNullOrEmpty(register.MapTo) ? from : Type.GetType(register.MapTo, true);
                container.RegisterType(from, to, string.IsNullOrEmpty(register.Name) ? null : register.Name);
            }

            return container;
        }
    }

    public class ContainerElement : ConfigurationElement
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        [ConfigurationCollection(typeof(RegisterElement), AddItemName = "register")]
        public RegisterElementCollection Registrations
        {
            get { return (RegisterElementCollection)this[""]; }
        }
    }

    public class RegisterElementCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new RegisterElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            var register = (RegisterElement)element;
            return register.TypeName + "|" + register.Name;
        }
    }

    public class RegisterElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("mapTo")]
        public string MapTo
        {
            get { return (string)this["mapTo"]; }
        }

        [ConfigurationProperty("name")]
        public string Name
        {
            get { return (string)this["name"]; }
        }
    }

    public static class UnityContainerExtensions
    {
        /// <summary>
        /// Загрузить регистрации из секции "unity" конфигурационного файла программы.
        /// </summary>
        public static IUnityContainer LoadConfiguration(this IUnityContainer container)
        {
            var section = (UnityConfigurationSection)ConfigurationManager.GetSection("unity");
            return section == null ? container : section.Configure(container);
        }
    }
}
