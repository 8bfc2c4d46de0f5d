/*
 * Envelope persistence contract. It loads envelope info by envelope name and saves an envelope
 * from its name, content type, sent date and network nodes, all through the given repository.
 */
namespace Lantevan.WinNcc.Edm.Loaders
{
    using System;
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.Repositories;

    public interface IEnvelopeLoader
    {
        EnvelopInfo LoadContext(string envelopeName, IEntityRepository repository);

        /// <summary>
        /// Each tuple pairs a network node with a string value.
        /// </summary>
        Envelope SaveContext(
            string envelopeName,
            EnvelopeContentType envelopeContentType,
            DateTime sentDate,
            IEnumerable<Tuple<NetworkNode, string>> networkNodes,
            IEntityRepository repository);
    }
}
