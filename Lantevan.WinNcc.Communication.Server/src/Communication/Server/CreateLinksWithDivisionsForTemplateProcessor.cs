using System.Collections.Generic;
using Unity;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using System.Linq;
using System;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Методы для выполнения запроса связывания пользователя с группами пользователей по образцу.
    /// </summary>
    public class CreateLinksWithDivisionsForTemplateProcessor
    {
        /// <summary>
        /// Связывает пользователя со связанными с ним группами пользователей по шаблону.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="result">Результат выборки групп из базы данных.</param>
        /// <param name="notifier">Класс хранения информации для отправки компоненту обработки событий о статусе выполнения операции.</param>
        /// <returns>Список созданных связей.</returns>
        public static List<ParticipantAuditData> GetLinkedDivisions(IEntityRepository repository, User user, List<UserDivisionLinkByTemplate> result,
            IOperationProgressNotifier notifier)
        {
            // The user is detached from the caller's repository because each link is created in
            // its own repository that reloads the user by Id.
            repository.Detach(user);
            var participantAuditData = new List<ParticipantAuditData>();
            foreach (UserDivisionLinkByTemplate link in result)
            {
                // A failure inside LinkWithDivision is logged and rethrown; the division is then
                // left out of the audit list, while progress still advances.
                try
                {
                    LinkWithDivision(user, link);
                }
                catch (Exception)
                {
                    notifier.NotifyAboutNextOperationProgress(user.Name, null);
                    continue;
                }
                Division division = link.Division;

                // Divisions are journaled with a null identifier, unlike users, which pass
                // GetIdentifierForAuditLog.
                participantAuditData.Add(new ParticipantAuditData(division.Name, null, division.NetworkId, DomainModel.Division));

                // Progress advances once per template link, matching one operation per division.
                notifier.NotifyAboutNextOperationProgress(user.Name, null);
            }

            return participantAuditData;
        }

        /// <summary>
        /// Получить результат выборки групп из базы данных
        /// </summary>
        /// <param name="linkByTemplateRequest">Запрос связывания пользователя с группами пользователей по образцу.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Результат выборки групп из базы данных.</returns>
        public List<UserDivisionLinkByTemplate> GetUserDivisionLinksByTemplate(LinksByTemplateUserRequest linkByTemplateRequest, IEntityRepository repository)
        {
            // Without the RetainDivisionsLinksOfUserTemplate flag an empty list is returned, and
            // Process then logs it as an error even though no lookup was requested.
            if (!linkByTemplateRequest.LinkTemplateType.HasFlag(LinkTemplateType.Division))
            {
                return new List<UserDivisionLinkByTemplate>();
            }

            return repository.GetTemplatedDivisionsForLink(linkByTemplateRequest.UserId, linkByTemplateRequest.UserTemplateId).ToList();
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
            // The logger is resolved and disposed per call, so each record is written through its
            // own logger instance.
            using (IAuditEventsLogger auditLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                auditLogger.CreateRecord(sessionId, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
        }

        /// <summary>
        /// Основной метод для обработки запроса.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="linkByTemplateRequest">Запрос связывания пользователя с группами пользователей по образцу.</param>
        /// <param name="links">Результат выборки групп из базы данных.</param>
        /// <param name="notifier">Класс хранения информации для отправки компоненту обработки событий о статусе выполнения операции.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        public void Process(Guid sessionId, LinksByTemplateUserRequest linkByTemplateRequest, List<UserDivisionLinkByTemplate> links,
            OperationProgressNotifier notifier, IEntityRepository repository)
        {
            var user = repository.GetById<User>(linkByTemplateRequest.UserId);

            // An empty link list and a missing user both take the error branch below; the message
            // does not distinguish the two.
            if (links.Count > 0 && user != null)
            {
                List<ParticipantAuditData> participantAuditData = GetLinkedDivisions(repository, user, links, notifier);

                LogAuditAction(sessionId, user.Name, user.GetIdentifierForAuditLog(), AuditEventType.UserLinkToDivisionAddition,
                               participants: participantAuditData, sourceType: DomainModel.User);

                // Events are popped from the cache only on the success path; in the else branch
                // they stay in the cache.
                var eventData = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, linkByTemplateRequest.RequestId, eventData);
            }
            else
            {
                WinNccLogger.WriteError("Не существет пользователей с заданными идентификаторами для создания связей по образцу.",
                                        "NetworkManagement");
            }
        }

        /// <summary>
        /// Связывает пользователя и группу пользователей
        /// </summary>
        /// <param name="entityFirst">Пользователь.</param>
        /// <param name="link">Группа пользователей.</param>
        private static void LinkWithDivision(User entityFirst, UserDivisionLinkByTemplate link)
        {
            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    // The user and the division are reloaded by Id so that both belong to this
                    // short-lived repository rather than to the caller's.
                    entityFirst = repository.GetById<User>(entityFirst.Id);
                    var entitySecond = repository.GetById<Division>(link.Division.Id);

                    var relation = entityFirst.LinkWithDivision(entitySecond, repository);

                    // Own-network links always become OwnLink, whatever status the template held.
                    if (link.IsOwnNetwork)
                    {
                        relation.SetLinkStatus(LinkStatus.Enabled, repository);
                    }
                    else if (link.LinkStatus == LinkStatus.DisabledInOwnNetwork || link.LinkStatus == LinkStatus.DisabledInTrustedNetwork)
                    {
                        // Both prohibited states are turned into ProhibitedLinkQuestioned, so a
                        // copied prohibition needs to be confirmed again instead of being taken
                        // over as is.
                        relation.SetLinkStatus(LinkStatus.DisabledInTrustedNetwork, repository);
                    }
                    else if (link.LinkStatus == LinkStatus.EnabledInOwnNetwork)
                    {
                        relation.SetLinkStatus(LinkStatus.EnabledInOwnNetwork, repository);
                    }

                    // Each link is saved on its own, so earlier links stay committed when a later
                    // one fails.
                    repository.Save();
                }
                catch (Exception e)
                {
                    // The exception is logged and rethrown; the loop in GetLinkedDivisions goes on
                    // with the next division.
                    WinNccLogger.WriteError(e, string.Format("Не удалось связать пользователя с ID:{0} и группу пользователей с ID:{1}", entityFirst.Id, link.Division.Id), "NetworkManagement");
                    throw;
                }
            }
        }
    }
}
