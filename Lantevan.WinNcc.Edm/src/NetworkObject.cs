using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Edm.Entities.Interfaces;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Объект сети: общая часть узлов, пользователей, подразделений и групп узлов.
    /// </summary>
    public abstract class NetworkObject : DomainObject<NetworkObject>, INamedEntity2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// Наибольшая длина имени объекта по умолчанию.
        /// </summary>
        public const int DefaultMaxNameLength = 50;

        /// <summary>
        /// Символы, недопустимые в имени объекта сети.
        /// </summary>
        private static readonly Regex IllegalNameSymbols = new Regex(@"[\*\?:\\/""\|\&]");

        /// <summary>
        /// Сети, в экспорт которых входит объект.
        /// </summary>
        private readonly ISet<Network> exportedNetworks = new HashSet<Network>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkObject"/>.
        /// </summary>
        protected NetworkObject()
        {
            EntityStateEntry = new EntityStateEntry();
            Guid = Guid.NewGuid();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkObject"/> в указанной сети.
        /// </summary>
        /// <param name="network">Сеть объекта.</param>
        protected NetworkObject(Network network)
            : this()
        {
            Network = network;
        }

        /// <summary>
        /// Получает или задает описание.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Получает журнал изменений объекта.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Получает сети, в экспорт которых входит объект.
        /// </summary>
        public virtual IEnumerable<Network> ExportedNetworks
        {
            get { return exportedNetworks; }
        }

        /// <summary>
        /// Получает или задает отметку версии объекта, меняемую при каждом его изменении.
        /// </summary>
        public virtual Guid Guid { get; set; }

        /// <summary>
        /// Получает наибольшую допустимую длину имени.
        /// </summary>
        public virtual int MaxNameLength
        {
            get { return DefaultMaxNameLength; }
        }

        /// <summary>
        /// Получает или задает имя.
        /// </summary>
        public abstract string Name { get; set; }

        /// <summary>
        /// Получает или задает сеть, которой принадлежит объект.
        /// </summary>
        public virtual Network Network { get; set; }

        /// <summary>
        /// Получает идентификатор сети объекта.
        /// </summary>
        public virtual int NetworkId
        {
            get { return Network.Id; }
        }

        /// <summary>
        /// Получает номер сети объекта (читается из базы по сети объекта).
        /// </summary>
        public virtual int NetworkNumber { get; protected set; }

        /// <summary>
        /// Получает или задает данные пароля.
        /// </summary>
        public virtual byte[] PasswordData { get; set; }

        /// <summary>
        /// Получает или задает версию данных пароля.
        /// </summary>
        public virtual int? PasswordDataVersion { get; set; }

        /// <summary>
        /// Добавляет объект в сеть.
        /// </summary>
        /// <param name="network">Сеть.</param>
        /// <exception cref="BusinessRuleException">Объект уже принадлежит другой сети.</exception>
        public virtual void AddToNetwork(Network network)
        {
            if (network == null)
            {
                throw new ArgumentNullException("network", Resources.NetworkIsNullExceptionMessage);
            }

            if (Network != null && Network.Id != network.Id)
            {
                throw new BusinessRuleException(Resources.CannotMoveObjectToOtherNetworkExceptionMessage);
            }

            Network = network;
            network.AddNetworkObject(this);
        }

        /// <summary>
        /// Задает имя объекта после проверки его длины, символов и уникальности.
        /// </summary>
        /// <param name="name">Новое имя.</param>
        /// <param name="repository">Репозиторий.</param>
        public virtual void SetName(string name, IEntityRepository repository)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new BusinessRuleException(Resources.ObjectNameCannotBeNullOrEmptyExceptionMessage);
            }

            if (name.Length > MaxNameLength)
            {
                throw new BusinessRuleException(Resources.ObjectNameLengthExceptionMessage, MaxNameLength);
            }

            if (IllegalNameSymbols.IsMatch(name))
            {
                throw new BusinessRuleException(Resources.ObjectNameIllegalSymbols);
            }

            CheckNameUniquenessProtected(name, repository);
            Name = name;
        }

        /// <summary>
        /// Добавляет сеть, в экспорт которой входит объект.
        /// </summary>
        /// <param name="network">Сеть.</param>
        protected internal virtual void AddExportedNetwork(Network network)
        {
            exportedNetworks.Add(network);
        }

        /// <summary>
        /// Исключает сеть из списка сетей, в экспорт которых входит объект.
        /// </summary>
        /// <param name="network">Сеть.</param>
        protected internal virtual void RemoveExportedNetwork(Network network)
        {
            exportedNetworks.Remove(network);
        }

        /// <summary>
        /// Отмечает экспорт во все сети, куда входит объект, как требующий создания.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        protected internal virtual void ChangeExportStatus(IEntityRepository repository)
        {
            foreach (var network in repository.GetNetworksWhichExportIncludesCurrentObject(Id))
            {
                network.ChangeExportStatusToRequireCreating();
            }
        }

        /// <summary>
        /// Проверяет, что в сети нет другого объекта с таким именем.
        /// </summary>
        /// <param name="name">Проверяемое имя.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <exception cref="NameNotUniqueException">Имя занято.</exception>
        protected abstract void CheckNameUniquenessProtected(string name, IEntityRepository repository);

        /// <summary>
        /// Выполняется при удалении объекта.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        protected virtual void OnRemoving(IEntityRepository repository)
        {
        }

        /// <summary>
        /// Удаление объекта: выполняет <see cref="OnRemoving"/>.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository)
        {
            OnRemoving(repository);
        }
    }
}
