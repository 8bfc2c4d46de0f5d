/*
 * Produces a KeyInfoPack holding either a node's key set or its crypto-environment update data.
 * The choice depends on which public method is called. When needPackKcaContent is set, both
 * methods pass the bytes through Pack. Pack uses the native pack_ke functions to add the
 * own-network and trusted-network trust-list p7s files and serialize a new package. The pack's
 * date is the repository's creation date for that data, falling back to the current UTC time.
 */
using System;
using System.Runtime.InteropServices;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using static Lantevan.WinNcc.NativeInterop.PackKe;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Усовершенствованный упаковщик ключевой информации.
    /// </summary>
    public class KeyInformationPacker
    {
        /// <summary>
        /// Упаковывает данные обновлений криптоокружения в пакет с ключевой информацией.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="repository">Хранилище.</param>
        /// <param name="needPackKcaContent">Признак необходимости упаковки P7S в ключевой пакет.</param>
        /// <param name="packName">Имя пакета.</param>
        public KeyInfoPack GetCAUpdatesForNode(NetworkNode node, IEntityRepository repository, bool needPackKcaContent, string packName)
        {
            // Raw update bytes are returned unchanged when no packing is requested.
            byte[] keyInformation = node.GetKeysForNode().CADataUpdates;

            if (needPackKcaContent)
            {
                keyInformation = Pack(keyInformation, node.NetworkNumber, repository);
            }

            return new KeyInfoPack
            {
                Content = keyInformation,
                DateCreated = node.GetCAUpdateDateCreated(repository) ?? DateTime.UtcNow,
                Name = packName
            };
        }

        /// <summary>
        /// Упаковывает ключевую информацию для узла в пакет с ключевой информацией.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="repository">Хранилище.</param>
        /// <param name="needPackKcaContent">Признак необходимости упаковки P7S в ключевой пакет.</param>
        /// <param name="packName">Имя пакета.</param>
        public KeyInfoPack GetKeysForNode(NetworkNode node, IEntityRepository repository, bool needPackKcaContent, string packName)
        {
            // Same flow as GetCAUpdatesForNode, but over the node's key set and its key-set
            // creation date.
            byte[] keyInformation = node.GetKeysForNode().Keys;

            if (needPackKcaContent)
            {
                keyInformation = Pack(keyInformation, node.NetworkNumber, repository);
            }

            return new KeyInfoPack
            {
                Content = keyInformation,
                DateCreated = node.GetKeySetDateCreated(repository) ?? DateTime.UtcNow,
                Name = packName
            };
        }

        #region Private methods

        private byte[] Pack(byte[] keyInfo, int ownNetworkNumber, IEntityRepository repository)
        {
            try
            {
                // Values set on the shared CrlContainer take precedence; the repository is queried
                // by type only when they are null. Type 1 serves the own network and type 2 the
                // trusted network.
                var uctTrlContent = CrlContainer.Instance.P7sOwnNetwork ?? repository.GetKcaDictionaryContentByType(1);
                var uadTrlContent = CrlContainer.Instance.P7sTrustedNetwork ?? repository.GetKcaDictionaryContentByType(2);

                // Local date with the time part cut off, used as the timestamp for both added
                // files.
                var now = DateTime.Now.Date;

                var handle = PKEGlueOpenBuffer(keyInfo, keyInfo.Length);
                var status = 0;

                if (uctTrlContent != null)
                {
                    // The file name carries the network number as four uppercase hex digits; for
                    // example, network 26 gives d_station/001A_trl.p7s.
                    status = PKEGlueAddFile(
                        handle,
                        string.Format(@"d_station/{0}_trl.p7s", ownNetworkNumber.ToString("X4")),
                        uctTrlContent,
                        uctTrlContent.Length,
                        0,
                        now);
                }

                // Checking status first stops the second file from being added after the first
                // failed. If both contents are null, status stays 0 and only the original key
                // information is serialized.
                if (uadTrlContent != null && status == 0)
                {
                    status = PKEGlueAddFile(
                        handle,
                        @"d_station/0000_trl.p7s",
                        uadTrlContent,
                        uadTrlContent.Length,
                        0,
                        now);
                }

                int bufferSize = 0;

                if (status == 0)
                {
                    // The first serialize call passes a null buffer only to learn the required
                    // size in bufferSize.
                    status = PKEGlueSerializeToBuffer(handle, IntPtr.Zero, out bufferSize);
                }

                // A non-zero status means a file was not added or the size is unknown: the package
                // is not returned.
                if (status != 0)
                {
                    PKEGlueCloseObject(handle);
                    throw new InvalidOperationException(string.Format("pack_ke status {0}", status));
                }

                var keyInformationPackage = new byte[bufferSize];

                // Pinning stops the garbage collector from moving the array while native code
                // writes into it through the raw pointer.
                var pinnedArray = GCHandle.Alloc(keyInformationPackage, GCHandleType.Pinned);
                var pointer = pinnedArray.AddrOfPinnedObject();

                status = PKEGlueSerializeToBuffer(handle, pointer, out bufferSize);

                PKEGlueCloseObject(handle);
                pinnedArray.Free();

                if (status != 0)
                {
                    throw new InvalidOperationException(string.Format("pack_ke status {0}", status));
                }

                return keyInformationPackage;
            }
            finally
            {
                // Runs whether packing returned or threw: it forces a full collection, waits for
                // finalizers, then collects again.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        #endregion
    }
}
