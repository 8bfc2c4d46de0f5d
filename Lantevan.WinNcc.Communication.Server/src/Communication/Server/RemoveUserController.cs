/*
 * Deletes each user named in a RemoveUserRequest. When DeleteNetworkNodeOnUser is set, it also
 * deletes the workstations where that user is the only registered object that is not a network
 * node. Each user is handled in its own repository and try block. A failure is written into
 * eventsCache and the loop moves on, so only users that finish get an events group in the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер по удалению пользователя и (в случае необходимости) рабочей станции с указанным именем.
    /// </summary>
    public class RemoveUserController : ModificationController<RemoveUserRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveUserRequest request, IEventsCache eventsCache)
        {
            List<EventsGroupData> result = new List<EventsGroupData>();
            foreach (var user in request.Users)
            {
                try
                {
                    using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
                    {
                        var workstationsToDelete = new List<NetworkNode>();
                        User userEntity = entityRepository.GetById<User>(user.Id);
                        if (request.DeleteNetworkNodeOnUser)
                        {
                            // The workstations are collected before the user is deleted, from the
                            // loaded user's NetworkNodes.
                            workstationsToDelete.AddRange(GetWorkstationsWhereThisUserIsSingle(userEntity));
                        }

                        entityRepository.Delete(userEntity);
                        // The user deletion is saved before any workstation is deleted. If a
                        // workstation delete then fails, the user stays deleted but gets no events
                        // group.
                        entityRepository.Save();
                        foreach (var workstation in workstationsToDelete)
                        {
                            // Each workstation is loaded again by id as Workstation for deletion,
                            // and each deletion is saved on its own.
                            var workstationEntity = entityRepository.GetById<Workstation>(workstation.Id);
                            entityRepository.Delete(workstationEntity);
                            entityRepository.Save();
                        }

                        result.Add(CreateEventsGroup(user, eventsCache));
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(exception, eventsCache);
                }
            }

            return result;
        }

        private static IEnumerable<NetworkNode> GetWorkstationsWhereThisUserIsSingle(User userEntity)
        {
            ICollection<NetworkNode> result = new Collection<NetworkNode>();

            // Compares the node's type with typeof(Workstation) for equality, so nodes whose real
            // type is anything else are skipped.
            var networkNodes = userEntity.NetworkNodes.Where(x => x.GetRealType() == typeof(Workstation)).ToList();
            foreach (var workstation in networkNodes)
            {
                // Only registered objects that are not network nodes are counted. For example,
                // {the user, a linked node} counts 1 and the workstation is picked, while {the
                // user, another user} counts 2 and the workstation is kept.
                if (workstation.RegisteredObjects.Count(item => !(item is NetworkNode)) == 1)
                {
                    result.Add(workstation);
                }
            }

            return result;
        }
    }
}
