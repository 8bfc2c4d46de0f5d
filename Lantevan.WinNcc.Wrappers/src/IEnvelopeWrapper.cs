/*
 * Declares a disposable contract for building outgoing envelopes: CRL packages, directory and key
 * updates, exports, responses to earlier requests, receipts and software updates. Because the
 * interface extends IDisposable, holders must dispose an implementation when they are done with
 * it. Only CreateExportEnvelope returns information about the envelope it makes; every other
 * method returns nothing.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Envelopes;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.NativeInterop;

namespace Lantevan.WinNcc.Wrappers
{
  public interface IEnvelopeWrapper : IDisposable
  {
    bool CheckTransportCatalog();
    void CreateCrlEnvelope(IList<FileContainer> crlPackages);
    void CreateDirectoriesAndKeysEnvelope(int networkNodeId, DateTime updateTime, bool delayUpdate);
    EnvelopeInformation CreateExportEnvelope(FileContainer exportFile, NetworkNode recipient);
    /// <summary>
    /// This method and the Rpl one below take the same parameters: content as a name plus raw
    /// bytes, a single numeric recipient id, and the name of the request envelope being answered.
    /// </summary>
    void CreateRcRensponseEnvelope(string contentName, byte[] content, int recipientId, EnvelopeEventStatus envelopeEventStatus, string requestEnvelopeName);
    /// <summary>
    /// By default, the receipt is sent as a transport ticket that acknowledges the delivered files;
    /// pass other values to override them.
    /// </summary>
    void CreateReceiptEnvelopeFile(NetworkNodeInfo recipientNodesInfo, string envelopeName, EnvelopeEventStatus envelopeEventStatus, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck, EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket, string contentName = null);
    void CreateRplResponseEnvelope(string contentName, byte[] content, int recipientId, EnvelopeEventStatus envelopeEventStatus, string requestEnvelopeName);
    void CreateSoftwareUpdateEnvelope(FileContainer updateContainer, IEnumerable<NetworkNode> recipients, DateTime updateTime, bool shouldRestartAfterUpdate, SoftwareUpdateType updateType);
  }
}
