/*
 * Applies license constraint updates from a batch request through a LicenseController. It then
 * publishes the object events raised during the update, with database logging, so clients can
 * refresh their license data. On failure, the exception message goes back to the requesting
 * session as an error. A fault audit entry is written for each license in the batch, keyed by its
 * network number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.LicenseManager;
using Unity;

namespace Lantevan.WinNcc.Server
{
    public class UpdateLicenseConstraintsController : Controller
    {
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // This direct cast is outside the try, so a request of another type throws here
            // without an error event or audit.
            var requestWithCollection = (BatchRequest<LicenseDto>)request;
            try
            {
                using (var licenseController = ServiceLocator.Current.Resolve<LicenseController>())
                {
                    licenseController.UpdateLicenseConstraints(requestWithCollection.Items);
                }

                // Такое решение проблемы разделения команды и исключения, в том, что в консоли лицензий нужно обновлять данные после обновления лицензии без ручного переключения на разделы.
                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
                var baseEventDataList = eventsCache.PopEventsData().ToList();
                // Only ObjectEventData entries are published, each in its own group of one event
                // under its entity type and object id; other event kinds taken from the cache are
                // dropped.
                var eventsGroupDataCollection = baseEventDataList.OfType<ObjectEventData>().Select(eventData => new EventsGroupData(eventData.EntityType, eventData.ObjectId, new List<BaseEventData> { eventData })).ToList();
                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, requestWithCollection.RequestId, eventsGroupDataCollection);
            }
            catch (Exception ex)
            {
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { new InformationData { Message = ex.Message, MessageType = MessageType.Error } });

                // The failure is not tied to one license, so every license in the batch gets a
                // fault entry, with the network number used both as the description and to derive
                // the network identifier.
                foreach (var licenseDto in requestWithCollection)
                {
                    LogFaultAuditEvent(new LogAuditData(sessionId, licenseDto.LicenseInfo.NetworkInformation.NetworkNumber.ToString(), JournalHelper.GetNetworkIdentifier(licenseDto.LicenseInfo.NetworkInformation.NetworkNumber), AuditEventType.LicenseDistributionUpdate)); 
                }
            }
        }
    }
}
