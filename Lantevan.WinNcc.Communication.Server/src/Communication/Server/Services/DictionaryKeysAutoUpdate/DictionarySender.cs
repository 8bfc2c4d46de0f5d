using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;

using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server.Services.DictionaryKeysAutoUpdate
{
    /// <summary>
    /// Рассылает справочники и ключевую информацию узлам собственной сети.
    /// </summary>
    public class DictionarySender
    {
        /// <summary>
        /// Запустить рассылку справочников и ключей узлам.
        /// </summary>
        /// <param name="nodeIds">Идентификаторы узлов.</param>
        /// <returns>Задача рассылки.</returns>
        public virtual Task SendDictionaries(IEnumerable<int> nodeIds)
        {
            // DateTime.Now is local server time.
            var request = new DictionaryRequest { UpdateTime = DateTime.Now };
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                // Node data is copied into DTOs here because the repository is disposed before the
                // task runs.
                request.AddRange(repository.GetNetworkNodesByIdList(nodeIds).Select(node => new DictionaryNodeDto
                {
                    Id = node.Id,
                    Name = node.Name,
                    InnerNetworkIdentifier = node.InnerNetworkIdentifier,
                    DomainModel = node.GetDomainModel()
                }));
            }

            var notifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(),
                UserSessionManager.AutoUpdateDictionariesSession,
                request.RequestId,
                LongRunningOperationType.EnvelopesCreation);
            // The wrapper is resolved with this request's notifier and with useTransportCatalog
            // set to true.
            var wrapper = ServiceLocator.Current.Resolve<EnvelopeWrapperWithNotification>(
                new DependencyOverride<IOperationProgressNotifier>(notifier),
                new ParameterOverride("useTransportCatalog", true));

            // Returns at once. Envelope creation runs on the thread pool, and its exceptions
            // surface only through the returned task.
            return Task.Run(() => wrapper.CreateDirectoriesAndKeysEnvelope(request));
        }
    }
}
