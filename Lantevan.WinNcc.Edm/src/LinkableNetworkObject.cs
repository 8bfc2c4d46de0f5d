using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Связываемый объект сети: объект, для которого регистрируются коллективы на узлах (узел, пользователь, подразделение).
    /// </summary>
    public abstract class LinkableNetworkObject : NetworkObject
    {
        /// <summary>
        /// Наибольший идентификатор типа коллектива.
        /// </summary>
        private const int MaxCollectiveTypeIdentifier = 0xFFFF;

        /// <summary>
        /// Коллективы объекта на узлах.
        /// </summary>
        private readonly IList<Collective> collectives = new List<Collective>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LinkableNetworkObject"/>.
        /// </summary>
        protected LinkableNetworkObject()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LinkableNetworkObject"/> в указанной сети.
        /// </summary>
        /// <param name="network">Сеть объекта.</param>
        protected LinkableNetworkObject(Network network)
            : base(network)
        {
        }

        /// <summary>
        /// Получает коллективы объекта.
        /// </summary>
        public virtual IEnumerable<Collective> Collectives
        {
            get { return collectives; }
        }

        /// <summary>
        /// Получает или задает идентификатор типа коллектива (ОТД).
        /// </summary>
        public virtual int CollectiveTypeIdentifier { get; protected internal set; }

        /// <summary>
        /// Получает или задает дату отключения объекта (для объектов доверенных сетей).
        /// </summary>
        public virtual DateTime? DisabledAt { get; set; }

        /// <summary>
        /// Получает или задает признак встроенного объекта.
        /// </summary>
        public virtual bool IsEmbedded { get; set; }

        /// <summary>
        /// Получает объекты, связанные с данным.
        /// </summary>
        public abstract IEnumerable<LinkableNetworkObject> LinkedObjects { get; }

        /// <summary>
        /// Получает узлы, на которых зарегистрированы коллективы объекта.
        /// </summary>
        public virtual IList<NetworkNode> NetworkNodes
        {
            get { return Collectives.Select(x => x.NetworkNode).ToList(); }
        }

        /// <summary>
        /// Задает идентификатор типа коллектива.
        /// </summary>
        /// <param name="collectiveTypeIdentifier">Идентификатор; отсутствие значения означает, что свободные идентификаторы закончились.</param>
        public virtual void SetCollectiveTypeIdentifier(int? collectiveTypeIdentifier)
        {
            if (!collectiveTypeIdentifier.HasValue)
            {
                throw GetNoCollectiveTypeidentifierException();
            }

            if (collectiveTypeIdentifier.Value < 0 || collectiveTypeIdentifier.Value > MaxCollectiveTypeIdentifier)
            {
                throw new BusinessRuleException(Resources.WrongCollectiveTypeIdentifierMessage);
            }

            CollectiveTypeIdentifier = collectiveTypeIdentifier.Value;
        }

        /// <summary>
        /// Добавляет коллектив объекта.
        /// </summary>
        /// <param name="collective">Коллектив.</param>
        protected internal virtual void AddCollective(Collective collective)
        {
            if (!collectives.Contains(collective))
            {
                collectives.Add(collective);
            }
        }

        /// <summary>
        /// Удаляет коллектив объекта.
        /// </summary>
        /// <param name="collective">Коллектив.</param>
        protected internal virtual void RemoveCollective(Collective collective)
        {
            collectives.Remove(collective);
        }

        /// <summary>
        /// Создает отключенный запрет для снимаемого с узла своей сети коллектива.
        /// </summary>
        /// <param name="collective">Коллектив.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="changeCollectiveExportStatus">Отметить экспорт узла коллектива как требующий создания.</param>
        protected virtual void AddForbiddenCollective(Collective collective, IEntityRepository repository, bool changeCollectiveExportStatus)
        {
            if (collective == null || !collective.NetworkNode.Network.IsOwnNetwork)
            {
                return;
            }

            collective.CreateAsForbidden(repository, false);

            if (changeCollectiveExportStatus)
            {
                collective.NetworkNode.ChangeExportStatus(repository);
            }
        }

        /// <summary>
        /// Создает действующие запреты для коллективов удаляемого объекта на узлах своей сети.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        protected virtual void AddForbiddenCollectives(IEntityRepository repository)
        {
            foreach (var collective in Collectives.Where(x => x.NetworkNode.Network.IsOwnNetwork).ToList())
            {
                collective.CreateAsForbidden(repository, true);
            }
        }

        /// <summary>
        /// Включает ранее отключенные запреты коллективов данного типа.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        protected virtual void EnableCurrentForbiddenCollectives(IEntityRepository repository)
        {
            foreach (var forbiddenCollective in repository.GetDisabledForbiddenCollectivesByCollectiveType(CollectiveTypeIdentifier))
            {
                forbiddenCollective.Enabled = true;
                repository.Save(forbiddenCollective);
            }
        }

        /// <summary>
        /// Возвращает идентификатор типа коллектива удаляемого объекта своей сети в пул свободных.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        protected virtual void FreeCollectiveType(IEntityRepository repository)
        {
            if (CollectiveTypeIdentifier > 0 && Network != null && Network.IsOwnNetwork)
            {
                repository.Save(new FreeCollectiveType(CollectiveTypeIdentifier));
            }
        }

        /// <summary>
        /// Возвращает исключение для случая, когда свободного идентификатора типа коллектива нет.
        /// </summary>
        protected abstract Exception GetNoCollectiveTypeidentifierException();
    }
}
