using System.Collections.Generic;
using Unity;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using System.Linq;
using System;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.EventHandling.Common.EventData;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Методы для выполнения запроса связывания пользователя с пользователями по образцу.
    /// </summary>
    public class CreateLinksWithUsersForTemplateProcessor
    {
        /// <summary>
        /// Связывает пользователя с пользователями по образцу для формирования связей в дереве сетевых объектов регистрационного центра.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="linkByTemplate">Запрос связывания пользователя с пользователями по образцу.</param>
        /// <param name="result">Результирующая выборка идентификаторов пользоватлеей.</param>
        /// <param name="notifier">Класс хранения информации для отправки компоненту обработки событий о статусе выполнения операции.</param>
        /// <returns>Список созданных связей.</returns>
        public static List<ParticipantAuditData> GetLinkedUsers(IEntityRepository repository, User user, LinksByTemplateUserRequest linkByTemplate, IEnumerable<TemplateUserLinkInformation> result,
            IOperationProgressNotifier notifier)
        {
            // The user is detached because LinkWithUser reloads it by Id in a separate repository
            // for each link.
            repository.Detach(user);

            // связям первого пользователя с пользователями текущей сети присваиваем состояние "Свои"
            var actionParameter = linkByTemplate.LinkTemplateType.HasFlag(LinkTemplateType.Node) ? ActionParameter.LinkNetworkNodes : ActionParameter.None;
            // The own network is read once here and compared against every link in the loop.
            var ownNetwork = repository.GetOwnNetwork();

            var participantAuditData = new List<ParticipantAuditData>();
            foreach (var link in result)
            {
                // The linked user is loaded through the caller's repository only for the audit
                // entry; if it is missing, the Name access below throws and ends the loop.
                var resultUser = repository.GetById<User>(link.UserId);

                // The third item is true only when the linked user is in the own network and the
                // template's own-user network is that same network; example: with ownNetwork.Id =
                // 5, NetworkId = 5 and OwnUserNetworkId = 5, the link becomes OwnLink.
                var param = new Tuple<int, LinkStatus, bool>(link.UserId, (LinkStatus)link.LinkStatusId,
                    link.NetworkId == ownNetwork.Id && link.OwnUserNetworkId == link.NetworkId);

                // Failures inside are logged and swallowed, so the participant is still journaled
                // even if the link was not created.
                LinkWithUser(user, param, actionParameter);
                participantAuditData.Add(new ParticipantAuditData(resultUser.Name, resultUser.GetIdentifierForAuditLog(), resultUser.NetworkId, DomainModel.User));
                notifier.NotifyAboutNextOperationProgress(user.Name, null);
            }

            return participantAuditData;
        }

        /// <summary>
        /// Получить результат выборки пользователей.
        /// </summary>
        /// <param name="linkByTemplateRequest">Запрос связывания пользователя с пользователями по образцу.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Результат выборки пользователей.</returns>
        public List<TemplateUserLinkInformation> GetTemplateUserLinksInformations(LinksByTemplateUserRequest linkByTemplateRequest, IEntityRepository repository)
        {
            if (!linkByTemplateRequest.LinkTemplateType.HasFlag(LinkTemplateType.User))
            {
                return new List<TemplateUserLinkInformation>();
            }

            // Both ids are passed through, so the query can work from the template user and the
            // target user together.
            return repository.GetTemplatedUsersToLink(linkByTemplateRequest.UserId, linkByTemplateRequest.UserTemplateId).ToList();
        }

        /// <summary>
        /// Запись информации в журнал.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии запроса.</param>
        /// <param name="sourceName">Имя создавшего узла.</param>
        /// <param name="sourceIdentifier">Идентификатор создавшего записи.</param>
        /// <param name="eventType">Тип операции.</param>
        /// <param name="eventState">Признак успешного/неуспешного выполнения операции.</param>
        /// <param name="participants">Участники операции.</param>
        /// <param name="sourceType">Тип объекта создавшего записи.</param>
        public void LogAuditAction(Guid sessionId, string sourceName, string sourceIdentifier, AuditEventType eventType, AuditEventState eventState = AuditEventState.Success,
                                                       IEnumerable<ParticipantAuditData> participants = null, DomainModel sourceType = DomainModel.Network)
        {
            using (IAuditEventsLogger auditLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                auditLogger.CreateRecord(sessionId, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
        }

        /// <summary>
        /// Выполняет основную часть обработки запроса.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="linkByTemplate">Запрос связывания пользователя с пользователями по образцу.</param>
        /// <param name="links">Результирующая выборка идентификаторов пользоватлеей.</param>
        /// <param name="notifier">Класс хранения информации для отправки компоненту обработки событий о статусе выполнения операции.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        public void Processor(Guid sessionId, LinksByTemplateUserRequest linkByTemplate, List<TemplateUserLinkInformation> links,
            OperationProgressNotifier notifier, IEntityRepository repository)
        {
            var user = repository.GetById<User>(linkByTemplate.UserId);
            var userTemplate = repository.GetById<User>(linkByTemplate.UserTemplateId);

            // Unlike the division processor, this one also requires the template user to exist.
            if (links.Count > 0 && user != null && userTemplate != null)
            {
                List<ParticipantAuditData> participantAuditData = GetLinkedUsers(repository, user, linkByTemplate, links, notifier);

                LogAuditAction(sessionId, user.Name, user.GetIdentifierForAuditLog(), AuditEventType.UserLinkAddition,
                               participants: participantAuditData, sourceType: DomainModel.User);

                var eventData = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, linkByTemplate.RequestId, eventData);
            }
            else
            {
                WinNccLogger.WriteError("Не существует пользователей с заданными идентификаторами для создания связей по образцу.",
                                       "NetworkManagement");
            }
        }

        /// <summary>
        /// Создает связи между группами с сетевыми узлами.
        /// </summary>
        /// <param name="networkNodeIDsForLinking">Результат выборки каждого экземпляра группы пользователей с ее сетевым узлом по связанному пользователю с разных сетей.</param>
        private static void CreateLinksWithNetworkNodes(IEnumerable<NetworkNodeIDsForLinking> networkNodeIDsForLinking)
        {
            // Each node pair gets its own repository and Save, so one failed pair does not roll
            // back the others.
            foreach (var nodePair in networkNodeIDsForLinking)
            {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    try
                    {
                        var firstNetworkNode = repository.GetById<NetworkNode>(nodePair.FirstNetworkNodeId);
                        var secondNetworkNode = repository.GetById<NetworkNode>(nodePair.SecondNetworkNodeId);

                        firstNetworkNode.CreateLinkWithNetworkNode(secondNetworkNode, repository);

                        repository.Save();
                    }
                    catch (Exception e)
                    {
                        WinNccLogger.WriteError(e, string.Format("Не удалось связать узлы с ID:{0} и ID:{1}", nodePair.FirstNetworkNodeId, nodePair.SecondNetworkNodeId), "NetworkManagement");
                    }
                }
            }
        }

        /// <summary>
        /// Связывает пользователя и пользователя, которые не были инициализированы.
        /// </summary>
        /// <param name="firstUser">Первый пользователь.</param>
        /// <param name="secondUserId">Идентификатор второго пользователя.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="actionParameter">Действие, выполняемое после сздания связи с пользователем.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        private static void LinkDetachedUsers(User firstUser, int secondUserId, LinkStatus? linkStatus, ActionParameter actionParameter, IEntityRepository repository)
        {
            var currentNetworkId = repository.GetOwnNetwork().Id;

            // The first user is reloaded so that its Network navigation property is read through
            // this repository.
            firstUser = repository.GetById<User>(firstUser.Id);
            var secondUser = repository.GetById<User>(secondUserId);

            var relation = firstUser.LinkWithUser(secondUser, repository);
            // A null status, from a template state other than own, prohibited or allowed, leaves
            // the default status set by LinkWithUser unchanged.
            if (linkStatus != null)
            {
                relation.SetLinkStatus(linkStatus.Value, repository);
            }

            // The user link is committed before node links are created, so it stays even if node
            // linking fails.
            repository.Save();

            // Node links are created only when certificate permissions are applied and both users
            // belong to the own network.
            if (actionParameter == ActionParameter.LinkNetworkNodes && firstUser.Network.Id == currentNetworkId && firstUser.Network.Id == secondUser.Network.Id)
            {
                CreateLinksWithNetworkNodes(repository.GetNetworkNodeIDsForLinking(firstUser.Id, secondUser.Id));
            }
        }

        /// <summary>
        /// Связывает пользователя и пользователя.
        /// </summary>
        /// <param name="entityFirst">Первый пользователь.</param>
        /// <param name="link">Связь.</param>
        /// <param name="actionParameter">Действие, выполняемое после сздания связи с пользователем.</param>
        private static void LinkWithUser(User entityFirst, Tuple<int, LinkStatus, bool> link, ActionParameter actionParameter)
        {
            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    LinkStatus? linkStatus = null;
                    var linkedUserId = link.Item1;

                    // The own-network flag takes precedence over the template's stored status.
                    if (link.Item3)
                    {
                        linkStatus = LinkStatus.Enabled;
                    }
                    else if (link.Item2 == LinkStatus.DisabledInOwnNetwork || link.Item2 == LinkStatus.DisabledInTrustedNetwork)
                    {
                        // A prohibition copied from the template is downgraded to the questioned
                        // state.
                        linkStatus = LinkStatus.DisabledInTrustedNetwork;
                    }
                    else if (link.Item2 == LinkStatus.EnabledInOwnNetwork)
                    {
                        linkStatus = LinkStatus.EnabledInOwnNetwork;
                    }

                    LinkDetachedUsers(entityFirst, linkedUserId, linkStatus, actionParameter, repository);
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteError(e, string.Format("Не удалось связать пользователей с ID:{0} и ID:{1}", entityFirst.Id, link.Item1), "NetworkManagement");
                }
            }
        }
    }
}
