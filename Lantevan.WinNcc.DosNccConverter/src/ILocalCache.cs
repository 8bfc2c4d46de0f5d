/*
 * Declares a cache handed to the converters that stores networks by number, object names keyed by
 * collective or inner-network identifier, endpoint identifiers, and which coordinators, endpoints
 * and workstations are switched off. Each Store or Put method has a matching Is or Get query.
 * WorkstationsConverter, for instance, writes workstation names and off workstations here and asks
 * whether an identifier is an endpoint.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.DosNccConverter
{
    public interface ILocalCache
    {
        Network GetNetwork(int number);

        string GetObjectNameByCollectiveIdentifier(string key);
        string GetObjectNameByInnerNetworkIdentifier(string key);

        /// <summary>
        /// Возвращает текущую локальную сеть. 
        /// </summary>
        Network GetOwnNetwork();

        /// <summary>
        /// Возвращает все доверенные сети, которые были сохранены в кэш.
        /// </summary>
        /// <returns>Возвращает все доверенные сети, которые были сохранены в кэш.</returns>
        IEnumerable<Network> GetTrustedNetworks();

        void InitializeNetworks(IDictionary<int, Network> networks);

        /// <summary>
        /// The two overloads look up a switched-off coordinator either by its number inside the
        /// network or by its inner identifier. StoreOffCoordinator receives both keys.
        /// </summary>
        bool IsCoordinatorOff(int networkNumb, int numbInsideNetwork);
        bool IsCoordinatorOff(int networkNumber, string innerNetwokIdentifier);
        bool IsEndpoint(string identifier);
        bool IsEndpointOff(int networkNumber, string innerNetwokIdentifier);
        /// <summary>
        /// No Store method for this query is declared in the interface.
        /// </summary>
        bool IsNetworkNodeOff(int networkNumber, string innerNetwokIdentifier);
        bool IsWorkstationOff(int networkNumber, string innerNetwokIdentifier);
        void PutObjectNameToCacheByCollectiveIdentifier(string key, string name);
        void PutObjectNameToCacheByInnerNetworkIdentifier(string key, string name);

        void SetNetwork(Network network);
        void StoreEndpointIdentifier(string identifier);
        void StoreOffCoordinator(int networkNumber, int numberInsideNetwork, string innerNetworkIdentifier);
        void StoreOffEndpoint(int networkNumber, string innerNetwokIdentifier);
        void StoreOffWorkstation(int networkNumber, string innerNetwokIdentifier);
    }
}
