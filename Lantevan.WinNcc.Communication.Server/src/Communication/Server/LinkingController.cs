namespace Lantevan.WinNcc.Communication.Server
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using static Lantevan.WinNcc.Communication.Server.Services.NetworkGroupService;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Represents a base class for classes that handle the linking requests.
    /// </summary>
    public abstract class LinkingController : Controller
    {
        #region  Protected methods ----------------------------------------------

        /// <summary>
        /// Gets the list of network groups to handle.
        /// </summary>
        /// <param name="networkGroupIds">The identifiers of network groups.</param>
        /// <param name="repository">The entity repository.</param>
        /// <returns>The found network groups.</returns>
        protected List<NetworkGroup> GetNetworkGroups(IEnumerable<int> networkGroupIds, IEntityRepository repository)
        {
            // Lookup is delegated to the repository; how it treats unknown or duplicate
            // identifiers is up to the repository.
            return repository.GetNetworkGroupsByIdList(networkGroupIds);
        }

        /// <summary>
        /// Gets the list of network nodes to handle.
        /// </summary>
        /// <param name="networkNodes">The identifiers of network nodes.</param>
        /// <param name="repository">The entity repository.</param>
        /// <returns>The found network nodes.</returns>
        protected List<NetworkNode> GetNetworkNodes(IEnumerable<int> networkNodes, IEntityRepository repository)
        {
            return repository.GetNetworkNodesByListOfIds(networkNodes);
        }

        /// <summary>
        /// Logs the linking action.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="results">The information about the handled objects.</param>
        protected void LogAction(System.Guid sessionId, IEnumerable<NetworkGroupNodeLinkLogInfo> results)
        {
            // results must be non-empty: First() throws on an empty sequence, so a request that
            // touched nothing fails here. The first entry alone supplies the source of the audit
            // entry, so all entries are taken to share it.
            var nodeFirst = results.First();
            var logData = nodeFirst.CreateLogAuditData(sessionId);
            // Only Success and Fault entries reach the journal; entries in any other state are
            // left out of both audit events.
            var successParticipants = results.Where(i => i.ResultState == AuditEventState.Success).Select(i => i.ParticipantAuditData);
            if (successParticipants.Any())
            {
                // The same logData object is reused for both events, so its Participants are
                // overwritten here and again below; the success event must be written before the
                // fault participants replace them.
                logData.Participants = successParticipants;
                LogSuccsessAuditEvent(logData);
            }

            // The queries are deferred, so results is enumerated again by Any() and once more when
            // the participants are read.
            var faultParticipants = results.Where(i => i.ResultState == AuditEventState.Fault).Select(i => i.ParticipantAuditData);
            if (faultParticipants.Any())
            {
                logData.Participants = faultParticipants;
                LogFaultAuditEvent(logData);
            }
        }
        #endregion ---------------------------------------------- Protected methods
    }
}
