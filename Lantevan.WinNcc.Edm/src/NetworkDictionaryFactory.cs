using Lantevan.WinNcc.Contracts.Enumerations;
using System;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The factory.
    /// </summary>
    public class NetworkDictionaryFactory
    {
        private readonly IEntityRepository repository;

        public NetworkDictionaryFactory(IEntityRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// The Creates an instance of the <see cref="NetworkDictionary"/>.
        /// </summary>
        /// <param name="type">
        /// The network dictionary type.
        /// </param>
        /// <param name="networkNode">
        /// The network node.
        /// </param>
        /// <param name="content">
        /// The network dictionary content.
        /// </param>
        /// <param name="time">
        /// The time tag.
        /// </param>
        /// <returns>
        /// The <see cref="NetworkDictionary"/>.
        /// </returns>
        public NetworkDictionary Create(DictionaryType type, NetworkNode networkNode, byte[] content, DateTime time)
        {
            // The dictionary is not saved on its own. It is added to the node's collection and
            // persisted by saving the node.
            var result = new NetworkDictionary(time, type, networkNode)
            {
                Content = content
            };
            networkNode.Dictionaries.Add(result);
            repository.Save(networkNode);

            return result;
        }

        /// <summary>
        /// The result is neither attached to a node nor saved, so the caller must persist it.
        /// </summary>
        public CommonNetworkDictionary CreateCommon(DictionaryType dictionaryType, byte[] content, DateTime time, int imito)
        {
            return new CommonNetworkDictionary(time, dictionaryType, content, imito);
        }
    }
}
