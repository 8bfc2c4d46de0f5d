/*
 * Reads and writes a network's export file as an Export entity, turning its stored bytes into a
 * file container on load and a container's content into bytes on save. Lookups go through query
 * objects filtered by network id, or by export id when saving.
 */
#region Usings

using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;

#endregion

namespace Lantevan.WinNcc.Edm.Loaders
{
	public class NetworkExportLoader : Loader
	{
		public NetworkExportLoader(int ownNetworkNumber)
		{
			OwnNetworkNumber = ownNetworkNumber;
		}

		protected int OwnNetworkNumber { get; private set; }

		public Export GetExport(int networkId, IEntityRepository repository)
		{
			WinNccLogger.WriteMethodParameters(string.Format("Network Id: {0}", networkId), "Export");

			var context = new DomainQueryObject<Export>();
			context.Filters["Network.Id"] = networkId;
			// The query is limited to the first match, and FirstOrDefault then yields null when
			// the network has no export.
			context.TakeFirst();

			var exports = repository.GetEntityObjectsByQuery(context);

			var export = exports.FirstOrDefault();

			return export;
		}

        public Export GetExport2(int networkIdentifier, NetworkRepository networkRepository)
        {
	        WinNccLogger.WriteMethodParameters(string.Format("Network Id: {0}", networkIdentifier), "Export");
	        var export = networkRepository.GetExportByNetworkIdentifier(networkIdentifier);
            return export;
        }

		public override FileContainer LoadContext(int contextId, IEntityRepository repository)
		{
			var context = new QueryObject(DomainModel.Export);
			context.Filters["Network.Id"] = contextId;			

			var stream = repository.GetEntityObjectsByQuery(context).OfRealType<Export>().FirstOrDefault();

			// A network with no export gives null rather than an empty container.
			if (stream != null)
			{
				return new FileContainer(stream.FileName, new MemoryStream(stream.Content));
			}

			return null;
		}

		public override void SaveContext(int contextId, FileContainer file, IEntityRepository repository)
		{
			QueryObject exportQO = new QueryObject(DomainModel.Export);
			exportQO.Filters["Id"] = contextId;

            // The Id filter here and the GetById call below both use contextId. A missing export
            // is replaced by a new one, which gets the network only when it has none yet.
            Export export = repository.GetEntityObjectsByQuery(exportQO).OfRealType<Export>().FirstOrDefault() ?? new Export();
			Network network = repository.GetById<Network>(contextId);

			export.FileName = file.Name;
			export.Content = file.Content.ToByteArray();
            export.SetExportStatus(ExportStatus.RequireSending);
			if (export.Network == null)
			{
				export.SetNetwork(network);
			}

			repository.Save();
		}
	}
}
