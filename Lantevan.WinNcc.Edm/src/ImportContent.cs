/*
 * Holds one imported package: its raw content, header data about the gateway and network it came
 * from, its attached files and a compressed copy of the operations built from it. The operations
 * container is kept only as gzip-compressed DataContract XML. The property serializes on set and
 * deserializes a new object on every get, so changes to a returned container are kept only if it
 * is assigned back.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using System;
using Lantevan.WinNcc.Contracts.Operations;
using System.Runtime.Serialization;
using System.IO.Compression;
using Microsoft.IO;

namespace Lantevan.WinNcc.Edm
{
    public class ImportContent : DomainObject<ImportContent>, INccEntity2
    {
        /// <summary>
        /// Gzip-compressed serialized OperationContainerBase; null or empty means no operations are
        /// stored.
        /// </summary>
        private byte[] operationsSerialized;
        /// <summary>
        /// Stored as an int; LoadType casts to and from it, so an int with no matching enum member
        /// comes back as that raw value.
        /// </summary>
        private int loadType;
        private string comment;

        public ImportContent()
        {
            // Starting with an empty list lets AddImportFile work on a new object.
            ImportFiles = new List<ImportFile>();
            EntityStateEntry = new EntityStateEntry();
        }

        public virtual string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                // Longer text is cut to its first 1024 characters. For example, 1500 characters
                // keep positions 0 to 1023, and null is stored as null.
                if(value != null && value.Length > 1024)
                {
                    comment = value.Substring(0, 1024);
                }
                else
                {
                    comment = value;
                }
            }
        }

        public virtual byte[] Content { get; set; }

        public virtual DateTime? CreationDate { get; set; }

        public virtual string EnvelopeName { get; set; }

        public virtual int GatewayIdentifier { get; set; }

        public virtual string GatewayName { get; set; }

        public virtual int GatewayNumber { get; set; }

        public virtual IList<ImportFile> ImportFiles { get; set; }

        /// <summary>
        /// Tests the stored bytes directly, without decompressing them.
        /// </summary>
        public virtual bool IsOperationsSerializedEmpty => operationsSerialized == null || operationsSerialized.Length == 0;

        public virtual LoadType LoadType
        {
            get
            {
                return (LoadType)loadType;
            }

            set
            {
                loadType = (int) value;
            }
        }

        public virtual int NetworkNumber { get; set; }

        public virtual IOperationContainer OperationsContainer
        {
            get
            {
                // When nothing is stored, the getter returns null rather than an empty container.
                if (operationsSerialized == null || operationsSerialized.Length == 0)
                {
                    return null;
                }

                // Decompresses the stored bytes and reads back an OperationContainerBase, so the
                // bytes must be gzip data in the form the setter writes.
                var dataContractSerializer = new DataContractSerializer(typeof(OperationContainerBase));
                var streamManager = new RecyclableMemoryStreamManager();
                using (var stream = streamManager.GetStream("stream", operationsSerialized, 0, operationsSerialized.Length))
                using (var deflateStream = new GZipStream(stream, CompressionMode.Decompress))
                {
                    return (OperationContainerBase) dataContractSerializer.ReadObject(deflateStream);
                }
            }

            set
            {
                // The value must be an OperationContainerBase; otherwise the cast throws before
                // anything is written.
                var newContainer = (OperationContainerBase) value;
                var dataContractSerializer = new DataContractSerializer(typeof(OperationContainerBase));
                var streamManager = new RecyclableMemoryStreamManager();
                using (var stream = streamManager.GetStream())
                {
                    // With leaveOpen set to true, the memory stream stays usable after the gzip
                    // stream is disposed. Disposing the gzip stream first flushes its trailer, so
                    // ToArray below sees a complete archive.
                    using (var deflateStream = new GZipStream(stream, CompressionLevel.Optimal, true))
                    {
                        dataContractSerializer.WriteObject(deflateStream, newContainer);
                    }

                    // ToArray copies only the written data, not the rest of the pooled buffer.
                    operationsSerialized = stream.ToArray();
                }
            }
        }

        public virtual string Software { get; set; }

        public virtual int? Version { get; set; }

        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        public virtual void AddImportFile(ImportFile importFile)
        {
            // Also sets the file's back-reference to this content.
            ImportFiles.Add(importFile);
            importFile.ImportContent = this;
        }

        public virtual void RemoveImportFile(ImportFile importFile)
        {
            // Only the list changes.
            ImportFiles.Remove(importFile);
        }

        /// <summary>
        /// Сбрасывает сохраненные результаты импорта
        /// </summary>
        public virtual void ResetOperationsSerialized()
        {
            // Afterwards OperationsContainer returns null and IsOperationsSerializedEmpty is true.
            operationsSerialized = null;
        }
    }
}
