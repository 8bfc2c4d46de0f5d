using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Конверт
    /// </summary>
    public class Envelope : DomainObject<Envelope>
    {
        private int contentType;

        /// <summary>
        /// Создает конверт
        /// </summary>
        /// <param name="envelopeName">Имя конверта</param>
        /// <param name="envelopeContentType">Тип конверта</param>
        /// <param name="sentDate">Дата отправки</param>
        public Envelope(string envelopeName, EnvelopeContentType envelopeContentType, DateTime sentDate)
        {
            Name = envelopeName;
            ContentType = envelopeContentType;
            SentDate = sentDate;
            // Only this constructor creates the set; the protected one relies on NHibernate to
            // fill it.
            NetworkNodeEnvelopes = new HashSet<NetworkNodeEnvelope>();
        }

        /// <summary>
        /// Защищённый конструктор
        /// </summary>
        protected Envelope()
        {
        }

        /// <summary>
        /// Получить изначальное имя файла (без типа и других проставленных префиксов) 
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Дата отправки 
        /// </summary>
        public virtual DateTime SentDate { get; set; }

        #region Content

        /// <summary>
        /// Получить тип содержимого конверта
        /// </summary>
        public virtual EnvelopeContentType ContentType
        {
            get { return (EnvelopeContentType)contentType; }
            set { contentType = (int)value; }
        }

        /// <summary>
        /// Коллекция информации о связке транспортных конвертов с узлами сети
        /// </summary>
        public virtual ISet<NetworkNodeEnvelope> NetworkNodeEnvelopes { get; set; }

        /// <summary>
        /// Получить коллекцию узлов сети, для которых предназначено содержимое конверта
        /// </summary>
        public virtual IEnumerable<NetworkNode> NetworkNodes { get { return NetworkNodeEnvelopes.Select(n => n.NetworkNode); } }

        #endregion

        /// <summary>
        /// Добавить новые узлы сети в конверт 
        /// </summary>
        /// <param name="networkNodesToAdd">Добавляемые узлы и транспортные конверты для этих узлов</param>
        /// <param name="repository">Репозиторий ОБД</param>
        public virtual void AddNetworkNodes(IEnumerable<Tuple<NetworkNode, string>> networkNodesToAdd, IEntityRepository repository)
        {
            if (networkNodesToAdd == null)
            {
                return;
            }
            foreach (var networkNode in networkNodesToAdd)
            {
                AddNetworkNode(networkNode.Item1, networkNode.Item2, repository);
            }
        }

        /// <summary>
        /// Добавить новый узел сети в конверт
        /// </summary>
        /// <param name="networkNode">Добавляемый узел</param>
        /// <param name="transportEnvelopeName">Имя транспортного конверта</param>
        /// <param name="repository">Репозиторий ОБД</param>
        public virtual void AddNetworkNode(NetworkNode networkNode, string transportEnvelopeName, IEntityRepository repository)
        {
            if (networkNode == null)
            {
                return;
            }
            // A node is skipped when the repository reports this envelope as the last one of its
            // content type for that node, so it is not linked again.
            bool isEnvelopeLast = repository.IsEnvelopeLast(Id, ContentType, networkNode.InnerNetworkIdentifier);
            if (isEnvelopeLast)
            {
                return;
            }
            // The link refers back to this envelope, so it is saved with the envelope's side of
            // the relation.
            var envelope = new NetworkNodeEnvelope { NetworkNode = networkNode, TransportEnvelopeName = transportEnvelopeName, Envelope = this };
            NetworkNodeEnvelopes.Add(envelope);
        }

        /// <summary>
        /// Удалить узел сети из конверта
        /// </summary>
        /// <param name="networkNode">Удаляемый узел</param>
        public virtual void RemoveNetworkNode(NetworkNode networkNode)
        {
            if (networkNode == null)
            {
                return;
            }
            // Nodes are matched by Id, not reference, so a node loaded in another session still
            // matches.
            if (NetworkNodes.FirstOrDefault(item => item.Id == networkNode.Id) == null)
            {
                return;
            }
            // Removes only the first link for the node; other links to the same node stay.
            var dbNetworkNode = NetworkNodeEnvelopes.FirstOrDefault(nn => nn.NetworkNode.Id == networkNode.Id);
            if (dbNetworkNode != null)
            {
                NetworkNodeEnvelopes.Remove(dbNetworkNode);
            }
        }
    }
}
