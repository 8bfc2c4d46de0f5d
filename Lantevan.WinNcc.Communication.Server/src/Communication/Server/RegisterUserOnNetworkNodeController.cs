/*
 * Registers every requested user on every requested network node, giving each pair its own
 * transaction and repository, so 2 nodes and 3 users make 6 separate transactions. A failed pair
 * does not stop the remaining ones. Collective restriction failures are merged into one business
 * rule error that lists the blocking nodes, while any other exception is added to the events cache
 * as it occurs. The returned event groups are built for the first user or the first node.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.Requests;
    using Edm;
    using EventHandling.Common;
    using EventHandling.Common.EventData;
    using Edm.NHibernate.Utils;
    using System;
    using ExceptionHandling;
    using Unity;
    using Pipelines;
    using ServiceLocation;
    using Resources = Properties.Resources;
    using Lantevan.WinNcc.Exceptions;

    /// <summary>Контроллер регистрации пользователя на сетевом узле.</summary>
    public class RegisterUserOnNetworkNodeController : ModificationController<RegisterUserOnNetworkNodeRequest>
    {
        /// <summary>Execute operation</summary>
        /// <param name="sessionId">Session ID</param>
        /// <param name="request">Модель запроса на регистрацию пользователя на сетевом узле.</param>
        /// <param name="eventsCache">Кэш событий</param>
        /// <returns>Events data, raised during execution</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RegisterUserOnNetworkNodeRequest request, IEventsCache eventsCache)
        {
            var uniqueMessages = new List<string>();
            foreach (var networkNodeDto in request.NetworkNodes)
            {
                foreach (var userDto in request.Users)
                {
                    // The transaction is completed even when the pair failed, because both catch
                    // blocks swallow the exception.
                    using (var ts = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                    {
                        using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                        {
                            try
                            {
                                var collectiveFactory = ServiceLocator.Current.Resolve<CollectiveFactory>();
                                var networkNode = repository.GetById<NetworkNode>(networkNodeDto.Id);
                                var user = repository.GetById<User>(userDto.Id);
                                networkNode.RegisterUser(user, collectiveFactory, repository);
                                repository.Save();
                            }
                            catch (CollectiveRestrictionException e)
                            {
                                // The same blocking node can be reported by several pairs.
                                // Duplicates are removed only when the message is built below.
                                uniqueMessages.AddRange(e.BlockingNodes);
                            }
                            catch (Exception e)
                            {
                                ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
                            }
                        }

                        ts.Complete();
                    }
                }
            }

            if (uniqueMessages.Any())
            {
                // For example, blocking lists {A, B} and {B} produce "A" and "B" on separate lines
                // after Distinct.
                var messages = string.Join(Environment.NewLine, uniqueMessages.Distinct());
                var e = new BusinessRuleException(Resources.UnableToAddUserToNodeNeedsUpdateVariant + Environment.NewLine + messages);
                ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
            }

            // IsSourceUser decides whether the result is built for the first user or the first
            // network node of the request.
            return request.IsSourceUser ? 
                       CreateEventsGroupList(request.Users.First(), eventsCache) : 
                       CreateEventsGroupList(request.NetworkNodes.First(), eventsCache);
        }

        /// <summary>
        ///     Validate request for null item
        /// </summary>
        /// <param name="request">Model request</param>
        /// <returns>Flag, that request is validated</returns>
        protected override bool Validate(RegisterUserOnNetworkNodeRequest request)
        {
            return ValidateOneToManyRequest(request.Users, request.NetworkNodes);
        }
    }
}
