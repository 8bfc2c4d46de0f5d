/*
 * Turns the request's user DTO into a user entity through a translator that shares the
 * controller's repository. When asked, it renames the user's single workstation to match the
 * user's name, then calls Save once. An exception is recorded in the events cache, and the events
 * group built from the request's user is returned either way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер обработки запроса на создание / обновление объекта сетевой иерархии
    /// типа <see cref="Lantevan.WinNcc.Edm.User"/>.
    /// </summary>
    public class ModifyUserController : ModificationController<ModifyUserRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, ModifyUserRequest request, IEventsCache eventsCache)
        {
            using (IEntityRepository repo = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    // The PropertyOverride hands the translator this repository, so the translator
                    // works with the same repository that is saved below.
                    var translator = ServiceLocator.Current.Resolve<UserTranslator>(
                        new PropertyOverride("repository", repo)
                        );
                    var user = (User)translator.ConvertDtoToEntityObject(request.User);

                    RenameWorkstation(request, user, repo);

                    repo.Save();
                }
                catch (Exception ex)
                {
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, eventsCache);
                }
            }

            return CreateEventsGroupList(request.User, eventsCache);
        }

        /// <summary>
        /// Переименовывает рабочую станцию пользователя, если требуется
        /// </summary>        
        private void RenameWorkstation(ModifyUserRequest request, User user, IEntityRepository repository)
        {
            // The rename is skipped unless the flag is set, the user has exactly one network node,
            // and exactly one user is registered on that node.
            if (!request.RenameWorkstation) return;

            if (user.NetworkNodes.Count != 1) return;

            var workstation = user.NetworkNodes.First();
            if (workstation.RegisteredObjects.OfRealType<User>().Count() != 1)
            {
                // На рабочей станции зарегистрировано несколько пользователей: рабочая станция
                // не переименовывается
                return;
            }
            
            string workstationName = user.Name;
            // Names longer than the node's limit are cut. For example, a 14-character name with
            // MaxNameLength 10 keeps its first 10 characters.
            if (workstationName.Length > workstation.MaxNameLength)
            {
                workstationName = user.Name.Substring(0, workstation.MaxNameLength);
            }
            
            // The name is set on the copy the repository returns, not on the node taken from the
            // user's collection.
            workstation = repository.GetLocalCopy(workstation);
            workstation.SetName(workstationName, repository);
        }
    }
}
