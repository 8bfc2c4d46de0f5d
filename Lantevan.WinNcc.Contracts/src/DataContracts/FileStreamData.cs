/*
 * WCF message contract that sends a file as a raw stream in the message body, while the file name,
 * a content flag and the request and session ids travel as SOAP headers.
 */
using System;
using System.ServiceModel;
using System.IO;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Данные файлового потока для загрузки из веб-кэша
    /// </summary>
    [KnownType(typeof(MemoryStream))]
    [MessageContract]
    public class FileStreamData
    {
        /// <summary>
        /// Each new instance gets a fresh RequestId; the public setter lets a caller or the
        /// serializer replace it.
        /// </summary>
        public FileStreamData()
        {
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// Данные файлового потока для загрузки из веб-кэша
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream Content
        {
            get;
            set;
        }

        /// <summary>
        /// MustUnderstand means the receiving side must recognise this header, or the message is
        /// rejected with a fault; the same holds for the headers below.
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public bool HasContent { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public string Name { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; set; }

        [MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }
}
