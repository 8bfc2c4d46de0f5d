using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Properties;
using Unity;
using System;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров пользователей вторичных сетей (<see cref="User" />).
    /// </summary>
    public class UserFactory : LinkableObjectFactory
    {
        /// <summary>
        /// Указывает, должен ли создаваться сертификат для сетевого узла по умолчанию.
        /// </summary>
        private const bool DefaultIssueCertificate = true;

        /// <summary>
        /// Провайдер внутренних идентификаторов объектов защищенной сети.
        /// </summary>
        private readonly IInnerNetworkIdentifierProvider innerIdentifierProvider;

        /// <summary>
        /// Инициализирует новый экземпляр фабрики по созданию экземпляров пользователей вторичных сетей.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="licenseContainer">Контейнер для лицензий.</param>
        /// <param name="innerIdentifierProvider">Провайдер внутренних идентификаторов объектов защищенной сети.</param>
        [InjectionConstructor]
        public UserFactory(
            IEntityRepository repository,
            ILicenseContainer licenseContainer,
            IInnerNetworkIdentifierProvider innerIdentifierProvider)
            : base(repository, licenseContainer)
        {
            this.innerIdentifierProvider = innerIdentifierProvider;
        }

        /// <summary>
        /// Проверяет ограничения лицензии на создание нового пользователя для защищенной сети.
        /// </summary>
        /// <param name="networkId">Идентификатор защищенной сети.</param>
        /// <returns>Значение, указывающее, можно ли создать объект.</returns>
        public bool CheckLicenseConstraint(int networkId)
        {
            var usersInNetwork = Repository.GetAmountOfUsersByNetwork(networkId);
            // The comparison is strict, so a network already at the maximum refuses a new user.
            return usersInNetwork < NetworkObjectDto.MaxQuantityOfNetworkObjects;
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <returns>Экземпляр пользователя защищенной сети (<see cref="User" />).</returns>
        public User Create(string name, Network network)
        {
            // The identifier is fetched here and passed explicitly, so the fallback in the
            // six-argument overload is skipped.
            return Create(name, network, true, true, null, innerIdentifierProvider.GetNextUserIdentifier(network));
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="description">Описание пользователя.</param>
        /// <returns>Экземпляр пользователя защищенной сети (<see cref="User" />).</returns>
        public User Create(string name, Network network, string description)
        {
            // This resolves to the internal five-argument overload, which uses
            // SetPropertiesForNetworkObject instead of SetName.
            return Create(name, network, true, true, description);
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="administratorAuthority">
        /// Значение, указывающее, относится ли пользователь к категории "Администратор".
        /// </param>
        /// <param name="issueCertificate">
        /// Значение, указывающее, должен ли создаваться сертификат.
        /// </param>
        /// <param name="description">
        /// Описание пользователя.
        /// </param>
        /// <param name="innerNetworkIdentifier">
        /// Внутренний идентификатор объекта защищенной сети, по умолчанию задается уникальный идентификатор.
        /// </param>
        /// <returns>
        /// Экземпляр пользователя защищенной сети (<see cref="User" />).
        /// </returns>
        public User Create(
            string name,
            Network network,
            bool administratorAuthority,
            bool issueCertificate,
            string description,
            int? innerNetworkIdentifier)
        {
            // The network is reloaded by Id, so the user is bound to the repository's instance,
            // not the caller's object.
            var user = new User(Repository.GetById<Network>(network.Id))
            {
                Id = DefaultPrimaryKeyValue,
                InnerNetworkIdentifier = innerNetworkIdentifier ?? innerIdentifierProvider.GetNextUserIdentifier(network),
                AdministratorAuthority = administratorAuthority,
                IssueCertificate = issueCertificate,
                Description = description,
                PasswordData = null,
                PasswordDataVersion = null,
            };

            SetPropertiesForLinkableNetworkObject(user, network);
            user.SetName(name, Repository);
            Repository.Save(user);
            // The self link needs the saved user, so it runs after Save. Compare with the last
            // overload, which links before saving.
            user.LinkWithUser(user, Repository);

            return user;
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="innerNetworkIdentifier">Внутренний идентификатор в защищенной сети - может быть не задан.</param>
        /// <param name="issueCertificate">Нужно ли выпускать сертификат.</param>
        /// <returns>Экземпляр пользователя защищенной сети (<see cref="User" />).</returns>
        public User Create(string name, Network network, int? innerNetworkIdentifier, bool issueCertificate)
        {
            return Create(
                name,
                network,
                false,
                issueCertificate,
                null,
                innerNetworkIdentifier);
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="administratorAuthority">
        /// Значение, указывающее, является ли пользователь администратором.
        /// </param>
        /// <param name="issueCertificate">
        /// Значение, указывающее, должен ли создаваться сертификат.
        /// </param>
        /// <param name="description">
        /// Описание пользователя.
        /// </param>
        /// <returns>
        /// Экземпляр пользователя защищенной сети (<see cref="User" />).
        /// </returns>
        internal User Create(string name, Network network, bool administratorAuthority, bool issueCertificate, string description)
        {
            if (network == null)
            {
                // The resource message is passed as the parameter name argument of
                // ArgumentNullException.
                throw new ArgumentNullException(Resources.NetworkIsNullExceptionMessage);
            }

            var user = new User
            {
                Id = DefaultPrimaryKeyValue,
                InnerNetworkIdentifier = innerIdentifierProvider.GetNextUserIdentifier(network),
                AdministratorAuthority = administratorAuthority,
                IssueCertificate = issueCertificate,
                CollectiveTypeIdentifier = 0
            };

            SetPropertiesForLinkableNetworkObject(user, network);
            SetPropertiesForNetworkObject(user, name, network, description);

            // Logged before Save, so the Id written to the log is the default key, not the stored
            // one.
            WinNccLogger.WriteInformation(string.Format("Создан новый пользователь Id={0}, Name='{1}'", user.Id, name), "NetworkManagement");

            Repository.Save(user);
            user.LinkWithUser(user, Repository);

            return user;
        }

        /// <summary>
        /// Создает экземпляр пользователя защищенной сети (<see cref="User" />) по переданным параметрам.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="innerNetworkIdentifier">Внутренний идентификатор объекта защищённой сети.</param>
        /// <param name="issueCertificate">
        /// Значение, указывающее, должен ли создаваться сертификат.
        /// </param>
        /// <returns>
        /// Экземпляр пользователя защищенной сети (<see cref="User" />).
        /// </returns>
        internal User Create(
            string name,
            Network network,
            int innerNetworkIdentifier,
            bool issueCertificate)
        {
            if (network == null)
            {
                throw new ArgumentNullException(Resources.NetworkIsNullExceptionMessage);
            }

            var user = new User
            {
                Id = DefaultPrimaryKeyValue,
                InnerNetworkIdentifier = innerNetworkIdentifier,
                AdministratorAuthority = false,
                IssueCertificate = issueCertificate,
                CollectiveTypeIdentifier = 0
            };

            // Added to the network directly, with no reload by Id and no linkable-object setup.
            user.AddToNetwork(network);
            user.SetName(name, Repository);
            // Linking happens before Save here, unlike the other overloads, so the self link sees
            // the unsaved default Id.
            user.LinkWithUser(user, Repository);
            Repository.Save(user);
            return user;
        }
    }
}
