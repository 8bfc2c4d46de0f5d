/*
 * Carries a list of FileStreamData items as the body member of a WCF message contract. The
 * parameterless constructor leaves Collection null.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    [MessageContract]
	[KnownType(typeof(MemoryStream))]
	[KnownType(typeof(FileStreamData))]
	public class FileStreamDataCollection
	{
		public FileStreamDataCollection()
		{ }

		public FileStreamDataCollection(IList<FileStreamData> collection)
		{
			Collection = collection;
		}

		[MessageBodyMember]
		public IList<FileStreamData> Collection { get; set; }
	}
}
