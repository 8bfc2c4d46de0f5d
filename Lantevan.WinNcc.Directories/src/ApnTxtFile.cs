/*
 * Builds a node's APN dictionary. It fetches the node's records and sets their AppPrivL and
 * AppPrivR characters by node kind and record owner. Then it writes the distinct records sorted by
 * AppId, NetworkId and InsideNetworkId. The type-specific handlers run first, and the own-record
 * pass after them overrides what they set.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Файл APN*.TXT.
	/// </summary>
	public class ApnTxtFile : AafRecord
	{
		private readonly ApnBuilder apnBuilder;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ApnTxtFile"/>.
		/// </summary>
		/// <param name="apnBuilder">Построитель данных.</param>
		public ApnTxtFile(ApnBuilder apnBuilder)
		{
			this.apnBuilder = apnBuilder;
            OrderAAF = OrderDirectoriesFiles.ApnTxt;
		}

		/// <summary>
		/// Тип словаря.
		/// </summary>
		public override DictionaryType DictionaryType
		{
			get
			{
				return DictionaryType.Apn;
			}
		}

		/// <summary>
		/// Заполняет словарь.
		/// </summary>
		public override void Generate(NetworkNode node)
		{
			FileName = string.Format("APN{0:X4}.TXT", node.InnerNetworkIdentifier);

			var records = apnBuilder.GetRecords(node);
			if (node is Workstation)
			{
				HandleWorkstationRecords((Workstation)node, records);
			}
			if (node is Endpoint)
			{
				HandleEndpointRecords((Endpoint)node, records);
			}
			if (node is Coordinator)
			{
				HandleCoordinatorRecords((Coordinator)node, records);
			}

            // This node's own records get AppPrivR 'A'. AppId 0 becomes L 'A' and R ' ', and AppId
            // 12 also gets L 'A'. Any other AppId keeps the L a handler set, such as a
            // coordinator's digit for AppId 44.
            foreach (var record in records.Where(rec => rec.Id == node.Id))
			{
				record.AppPrivR = 'A';
				if (record.AppId == 0)
				{
					record.AppPrivL = 'A';
					record.AppPrivR = ' ';
				}
				else
				if (record.AppId == 12)
				{
					record.AppPrivL = 'A';
				}
			}
			var sortedRecords = records.Distinct().OrderBy(x => x.AppId).ThenBy(x => x.NetworkId).ThenBy(x => x.InsideNetworkId);
			foreach (ApnRecord record in sortedRecords)
			{
				Write(record);
			}
		}

		/// <summary>
		/// For other nodes' records with OnServerId 0, R becomes 'S', and L becomes 'S' only for
		/// the parent coordinator, else ' '. Records with a server keep their R and get L ' '.
		/// </summary>
		private void HandleClientRecords(NetworkNode node, Coordinator parentCoordinator, List<ApnRecord> records)
		{
            foreach (var record in records.Where(rec => rec.Id != node.Id))
			{
				if (record.OnServerId == 0)
				{
					record.AppPrivR = 'S';
					record.AppPrivL = record.Id == parentCoordinator.Id ? 'S' : ' ';
				}
				else
				{
					record.AppPrivL = ' ';
				}
			}
		}

		private void HandleCoordinatorRecords(Coordinator coordinator, List<ApnRecord> records)
		{
			int customer;
			foreach (ApnRecord item in records.Where(rec => rec.Id != coordinator.Id))
			{
				item.AppPrivL = item.OnServerId == 0 ? 'S' : ' ';
			}
			foreach (ApnRecord item in records.Where(rec => rec.Id == coordinator.Id))
			{
				if (item.AppId == 44 || item.AppId == 50)
				{
					// int.Parse throws on a non-numeric value. The number becomes a character by
					// offset from '0', so 3 gives '3' but 10 gives ':'.
					customer = int.Parse(item.AdditionalProperty.Value);
					item.AppPrivL = (char)(customer + '0');
				}
				if (item.AppPrivL == ' ' && item.AppPrivL != null)
				{
					item.AppPrivL = 'S';
				}
			}
		}

		private void HandleEndpointRecords(Endpoint endpoint, List<ApnRecord> records)
		{
			HandleClientRecords(endpoint, endpoint.Coordinator, records);
		}

		private void HandleWorkstationRecords(Workstation workstation, List<ApnRecord> records)
		{
			HandleClientRecords(workstation, workstation.Coordinator, records);
		}
	}
}
