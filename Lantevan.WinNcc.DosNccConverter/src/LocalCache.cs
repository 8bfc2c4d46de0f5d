/*
 * Holds in-memory lookups used during conversion: networks by number, object names under two kinds
 * of identifier, endpoint identifiers, and lists of coordinators, workstations and endpoints
 * recorded as off. The network dictionary stays null until InitializeNetworks supplies one, so the
 * network methods need that call first. Networks pass in and out of the cache through Clone in
 * SetNetwork and GetNetwork. The name caches keep the first name stored for a key. The "off"
 * queries build a small key struct and search the matching list with that struct's Equals; a
 * coordinator can match by its identifier or by its number inside the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.DosNccConverter
{
    // ReSharper disable PublicConstructorInAbstractClass
    /// <summary>
    /// Локальный кэш вошедшего в сеть устройсва.
    /// </summary>
    public class LocalCache : ILocalCache
    {       
        /// <summary>
        /// A set, so an identifier stored more than once is kept once; lookups are ordinal and
        /// case-sensitive.
        /// </summary>
        private readonly HashSet<string> endpointIdentifiers = new HashSet<string>();

        /// <summary>
        /// The two maps are kept apart, so one key string can carry different names under the two
        /// identifier kinds.
        /// </summary>
        private readonly IDictionary<string, string> namesByCollectiveIdentifierCache = new Dictionary<string, string>();
        private readonly IDictionary<string, string> namesByInnerNetworkIdentifierCache = new Dictionary<string, string>();

        /// <summary>
        /// Lists rather than sets: Contains walks each list with the struct's Equals, and storing
        /// the same node twice adds a second entry.
        /// </summary>
        private readonly List<CoordinatorInfo> offCoordinators = new List<CoordinatorInfo>();
        private readonly List<EndpointInfo> offEndpoints = new List<EndpointInfo>();
        private readonly List<WorkstationInfo> offWorkstations = new List<WorkstationInfo>();

        /// <summary>
        /// Null until InitializeNetworks runs. It holds the caller's dictionary itself, so
        /// SetNetwork writes into that same dictionary.
        /// </summary>
        private IDictionary<int, Edm.Network> networkCache;    

        /// <summary>
        /// Получение информации о сети
        /// </summary>
        /// <param name="number">Номер сети</param>
        /// <returns>Сеть</returns>
        public Edm.Network GetNetwork(int number)
        {   
            // A missing number gives null; a hit returns Clone() of the stored network rather than
            // the stored object.
            return networkCache.ContainsKey(number) ? (Edm.Network)networkCache[number].Clone() : null;
        }    

        /// <summary>
        /// Возвращает название объекта (коммутационного узла, рабочей станции или точки доступа)
        /// из кэша по коллективному идентификатору
        /// </summary>
        /// <param name="key">Коллективный идентификатор</param>
        /// <returns>Название объекта</returns>
        public string GetObjectNameByCollectiveIdentifier(string key)
        {
            return GetNameFromCache(key, namesByCollectiveIdentifierCache);
        }

        /// <summary>
        /// Возвращает название объекта (коммутационного узла, рабочей станции или точки доступа)
        /// из кэша по внутрисетевому идентификатору
        /// </summary>
        /// <param name="key">Внутрисетевой идентификатор</param>
        /// <returns>Название объекта</returns>
        public string GetObjectNameByInnerNetworkIdentifier(string key)
        {
            return GetNameFromCache(key, namesByInnerNetworkIdentifierCache);
        }

        /// <summary>
        /// Returns the first network flagged IsOwnNetwork, or null if none is; if several are
        /// flagged, dictionary order decides.
        /// </summary>
        public Edm.Network GetOwnNetwork()
        {
            return networkCache.Values.FirstOrDefault(item => item.IsOwnNetwork);
        }

        /// <summary>
        /// Lazy sequence over the stored objects themselves, not clones; every network not flagged
        /// as own is included.
        /// </summary>
        public IEnumerable<Edm.Network> GetTrustedNetworks()
        {
            return networkCache.Values.Where(item => !item.IsOwnNetwork);
        }

        /// <summary>
        /// Only the first call that passes a dictionary takes effect. Later calls are ignored while
        /// one is set, but after a null call a later one can still set it.
        /// </summary>
        public void InitializeNetworks(IDictionary<int, Edm.Network> networks)
        {
            if (networkCache == null)
            {
                networkCache = networks;
            }            
        }

        /// <summary>
        /// The probe has an empty identifier, so Equals finds the entry through its coordinator
        /// number. A stored (5, 3, "X") matches IsCoordinatorOff(5, 3).
        /// </summary>
        public bool IsCoordinatorOff(int networkNumb, int numbInsideNetwork)
        {
            var info = new CoordinatorInfo(networkNumb, numbInsideNetwork);
            return offCoordinators.Contains(info);
        }

        /// <summary>
        /// The probe has number 0. It matches an entry in the same network with an equal
        /// identifier, or any entry there whose number is 0. A stored (5, 3, "X") matches
        /// IsCoordinatorOff(5, "X").
        /// </summary>
        public bool IsCoordinatorOff(int networkNumber, string innerNetwokIdentifier)
        {
            var info = new CoordinatorInfo(networkNumber, innerNetwokIdentifier);
            return offCoordinators.Contains(info);
        }

        public bool IsEndpoint(string identifier)
        {
            return endpointIdentifiers.Contains(identifier);
        }

        /// <summary>
        /// Matches only when both the network number and the identifier are equal.
        /// </summary>
        public bool IsEndpointOff(int networkNumber, string innerNetwokIdentifier)
        {
            var info = new EndpointInfo(networkNumber, innerNetwokIdentifier);
            return offEndpoints.Contains(info);
        }

        /// <summary>
        /// Checks coordinators, then workstations, then endpoints, and stops at the first hit. The
        /// coordinator check uses the identifier overload, so its number-0 rule applies.
        /// </summary>
        public bool IsNetworkNodeOff(int networkNumber, string innerNetwokIdentifier)
        {
            bool isNodeOff = IsCoordinatorOff(networkNumber, innerNetwokIdentifier) ||
                             IsWorkstationOff(networkNumber, innerNetwokIdentifier) ||
                             IsEndpointOff(networkNumber, innerNetwokIdentifier);
            return isNodeOff;
        }

        public bool IsWorkstationOff(int networkNumber, string innerNetwokIdentifier)
        {
            var info = new WorkstationInfo(networkNumber, innerNetwokIdentifier);
            return offWorkstations.Contains(info);
        }

        /// <summary>
        /// The first name stored for a key stays; later puts with that key are ignored, even with a
        /// different name.
        /// </summary>
        public void PutObjectNameToCacheByCollectiveIdentifier(string key, string name)
        {
            PutNameToCache(key, name, namesByCollectiveIdentifierCache);
        }

        public void PutObjectNameToCacheByInnerNetworkIdentifier(string key, string name)
        {
            PutNameToCache(key, name, namesByInnerNetworkIdentifierCache);
        }

        /// <summary>
        /// Stores a clone, so later changes to the passed object stay out of the cache. This adds
        /// an entry or replaces the one with the same Number, and it throws if InitializeNetworks
        /// has not supplied a dictionary.
        /// </summary>
        public void SetNetwork(Edm.Network network)
        {
            networkCache[network.Number] = network.Clone() as Edm.Network;
        }

        /// <summary>
        /// Сохранение в кэш информации о том, что устройство этого типа вышло в сеть
        /// </summary>
        /// <param name="identifier">уникальный идентификатор устройства</param>
        public void StoreEndpointIdentifier(string identifier)
        {
            // An identifier that is already present is skipped.
            if (!endpointIdentifiers.Contains(identifier))
            {
                endpointIdentifiers.Add(identifier);
            }
        }

        /// <summary>
        /// Keeps both the number and the identifier, so either IsCoordinatorOff overload can find
        /// the entry; an equal entry is not checked for first.
        /// </summary>
        public void StoreOffCoordinator(int networkNumber, int numberInsideNetwork, string innerNetworkIdentifier)
        {            
            var info = new CoordinatorInfo(networkNumber, numberInsideNetwork, innerNetworkIdentifier);
            offCoordinators.Add(info);
        }

        /// <summary>
        /// Appended without checking for an equal entry; lookups stop at the first equal one
        /// anyway.
        /// </summary>
        public void StoreOffEndpoint(int networkNumber, string innerNetwokIdentifier)
        {
            var info = new EndpointInfo(networkNumber, innerNetwokIdentifier);
            offEndpoints.Add(info);
        }

        /// <summary>
        /// Same append-only rule as StoreOffEndpoint.
        /// </summary>
        public void StoreOffWorkstation(int networkNumber, string innerNetwokIdentifier)
        {            
            var info = new WorkstationInfo(networkNumber, innerNetwokIdentifier);
            offWorkstations.Add(info);
        }

        /// <summary>
        /// An unknown key gives null; a null key makes the dictionary throw ArgumentNullException.
        /// </summary>
        private string GetNameFromCache(string key, IDictionary<string, string> cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            return cache.ContainsKey(key) ? cache[key] : null;
        }

        /// <summary>
        /// Only the presence of the key is checked, so a null name stored first still blocks later
        /// names for that key.
        /// </summary>
        private void PutNameToCache(string key, string name, IDictionary<string, string> cache)
        {
            if (cache == null)
            {
                throw new ArgumentNullException("cache");
            }

            if (!cache.ContainsKey(key))
            {
                cache[key] = name;
            }
        }

        // ReSharper disable UnusedMember.Local
        private struct CoordinatorInfo : IEquatable<CoordinatorInfo>
        {
            /// <summary>
            /// When a two-argument constructor builds the key, the field it does not take is set to
            /// 0 or string.Empty.
            /// </summary>
            public readonly int CoordinatorNumber;
            public readonly string InnerNetworkIdentifier;
            public readonly int NetworkNumber;

            /// <summary>
            /// Number-only key, used for lookup by coordinator number.
            /// </summary>
            public CoordinatorInfo(int networkNumber, int coordinatorNumber)
                : this(networkNumber, coordinatorNumber, string.Empty)
            {
            }

            /// <summary>
            /// Identifier-only key; the number is set to 0.
            /// </summary>
            public CoordinatorInfo(int networkNumber, string innerNetworkIdentifier)
                : this(networkNumber, 0, innerNetworkIdentifier)
            {
            }

            public CoordinatorInfo(int networkNumber, int numberInsideNetwork, string innerNetworkIdentifier)
            {
                InnerNetworkIdentifier = innerNetworkIdentifier;
                NetworkNumber = networkNumber;
                CoordinatorNumber = numberInsideNetwork;
            }

            /// <summary>
            /// Both operators defer to the typed Equals, so they share its either-field rule.
            /// </summary>
            public static bool operator ==(CoordinatorInfo left, CoordinatorInfo right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(CoordinatorInfo left, CoordinatorInfo right)
            {
                return !left.Equals(right);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                // Only a boxed CoordinatorInfo can compare equal; any other type gives false.
                return obj is CoordinatorInfo && Equals((CoordinatorInfo)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Combines the identifier hash (0 for null), the network number and the
                    // coordinator number by multiplying by 397 and XOR; unchecked lets the product
                    // wrap around.
                    int hashCode = InnerNetworkIdentifier != null ? InnerNetworkIdentifier.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ NetworkNumber;
                    hashCode = (hashCode * 397) ^ CoordinatorNumber;
                    return hashCode;
                }
            }

            /// <summary>
            /// Equal when the networks agree and either the identifiers match (ordinal, two nulls
            /// equal) or the numbers match. (5, 3, "X") equals (5, 3, "Y") through the number; (5,
            /// 3, "X") never equals (6, 3, "X").
            /// </summary>
            public bool Equals(CoordinatorInfo other)
            {
                return
                    (NetworkNumber == other.NetworkNumber && string.Equals(InnerNetworkIdentifier, other.InnerNetworkIdentifier)) ||
                    (NetworkNumber == other.NetworkNumber && CoordinatorNumber == other.CoordinatorNumber);
            }
        }

        /// <summary>
        /// Key for an off endpoint; both fields must match.
        /// </summary>
        private struct EndpointInfo : IEquatable<EndpointInfo>
        {
            public readonly string InnerNetworkIdentifier;
            public readonly int NetworkNumber;

            public EndpointInfo(int networkNumber, string innerNetworkIdentifier)
            {
                InnerNetworkIdentifier = innerNetworkIdentifier;
                NetworkNumber = networkNumber;
            }

            public static bool operator ==(EndpointInfo left, EndpointInfo right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(EndpointInfo left, EndpointInfo right)
            {
                return !left.Equals(right);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                return obj is EndpointInfo && Equals((EndpointInfo)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Hashes the same two fields that Equals compares, so equal keys get equal
                    // hashes.
                    int hashCode = InnerNetworkIdentifier != null ? InnerNetworkIdentifier.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ NetworkNumber;
                    return hashCode;
                }
            }

            /// <summary>
            /// The ordinal string comparison treats two null identifiers as equal.
            /// </summary>
            public bool Equals(EndpointInfo other)
            {
                return string.Equals(InnerNetworkIdentifier, other.InnerNetworkIdentifier) &&
                       NetworkNumber == other.NetworkNumber;
            }
        }

        /// <summary>
        /// Same shape as EndpointInfo but a separate type, so a workstation key never equals an
        /// endpoint key through Equals(object).
        /// </summary>
        private struct WorkstationInfo : IEquatable<WorkstationInfo>
        {
            public readonly string InnerNetworkIdentifier;
            public readonly int NetworkNumber;

            public WorkstationInfo(int networkNumber, string innerNetworkIdentifier)
            {
                InnerNetworkIdentifier = innerNetworkIdentifier;
                NetworkNumber = networkNumber;
            }

            public static bool operator ==(WorkstationInfo left, WorkstationInfo right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(WorkstationInfo left, WorkstationInfo right)
            {
                return !left.Equals(right);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj))
                {
                    return false;
                }

                return obj is WorkstationInfo && Equals((WorkstationInfo)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int hashCode = InnerNetworkIdentifier != null ? InnerNetworkIdentifier.GetHashCode() : 0;
                    hashCode = (hashCode * 397) ^ NetworkNumber;
                    return hashCode;
                }
            }

            public bool Equals(WorkstationInfo other)
            {
                // Equal only when the identifiers match (ordinal, nulls equal) and the network
                // numbers match.
                return string.Equals(InnerNetworkIdentifier, other.InnerNetworkIdentifier) &&
                       NetworkNumber == other.NetworkNumber;
            }           
        }
        // ReSharper restore UnusedMember.Local
    }
    // ReSharper restore PublicConstructorInAbstractClass
}
