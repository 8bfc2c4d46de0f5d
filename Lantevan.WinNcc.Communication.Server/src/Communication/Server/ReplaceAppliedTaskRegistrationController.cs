/*
 * Replaces applied task registrations one DTO at a time, each in its own ReadCommitted unit of
 * work. Before a registration is converted from its DTO, AppliedTaskRegistrationFactory checks the
 * task's license limits. A violation throws LicenseException, but only for nodes in the own
 * network. Any exception is recorded in the events cache and the next DTO is still processed, and
 * every DTO gets an events group whether or not it succeeded.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Workflow;
using System.Data;
using Unity;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ExceptionHandling;

namespace Lantevan.WinNcc.Communication.Server
{
    public class ReplaceAppliedTaskRegistrationController : ModificationController<ReplaceAppliedTaskRegistrationRequest>
    {
        #region Реализация Controller
        /// <summary>
        /// Выполняет операцию ReplaceAppliedTask(AppliedTaskRegistrationDto registrationDto).
        /// </summary>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, ReplaceAppliedTaskRegistrationRequest request, IEventsCache eventsCache)
        {
            IList<EventsGroupData> list = new List<EventsGroupData>();
            foreach (var dto in request.AppliedTaskRegistrationDtos)
            {
                try
                {
                    // A separate transaction per DTO keeps one failed registration from undoing
                    // the others.
                    using (var unitOfWork = UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadCommitted))
                    {
                        using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                        {
                            var node = repository.GetById<NetworkNode>(dto.NetworkNodeId);
                            var task = repository.GetById<AppliedTask>(dto.AppliedTaskId);

                            var factory = ServiceLocator.Current.Resolve<AppliedTaskRegistrationFactory>();
                            // The result is used both as a bool, where false means the limits are
                            // broken, and for its IsExpired and MaxCount details.
                            var result = factory.CheckLicenseConstraints(task);

                            // Nodes whose network is not the own network skip the license check
                            // entirely, so their registrations are not blocked here.
                            if (node.Network.IsOwnNetwork && !result)
                            {
                                // An expired license takes precedence. Otherwise the message names
                                // the task and the maximum number of nodes the license allows to
                                // register.
                                if (result.IsExpired)
                                {
                                    throw new LicenseException(Properties.Resources.RoleExpired);
                                }
                                else
                                {
                                    throw new LicenseException(String.Format(Properties.Resources.
                                       RegisteredNodesInTaskCountExceededLicense, task.Name, result.MaxCount));
                                }
                            }

                            // The translator is looked up by the entity type,
                            // AppliedTaskRegistration, rather than resolved as a concrete class.
                            var appliedTaskRegistrationTranslator = ServiceLocatorExtesionsForTranslators.CreateTranslator2(
                                                                    ServiceLocator.Current,
                                                                    typeof(AppliedTaskRegistration));

                            var atr = (AppliedTaskRegistration)appliedTaskRegistrationTranslator.ConvertDtoToEntityObject(dto);

                            // The node of the converted registration is flagged for a dictionary
                            // update before Save, so the flag is saved together with the
                            // registration.
                            atr.NetworkNode.RequiresDictionaryUpdate();
                            repository.Save();
                        }

                        unitOfWork.Complete();
                    }
                }
                catch (Exception exc)
                {
                    // License violations land here along with any other error. They are not
                    // rethrown, and Complete is skipped for this DTO.
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(exc, eventsCache);
                }
                finally
                {
                    // Runs in every case, so the result holds one group per DTO, in request order.
                    list.Add(CreateEventsGroup(dto, eventsCache));
                }
            }

            return list;
        }
        #endregion
    }
}
