/*
 * Serves and stores a node's key information through the entity repository. A read returns either
 * the node's stored dictionaries as named packs, or a single key-set or CA-update pack built by
 * KeyInformationPacker. For those single packs, a license and user-certificate check decides
 * whether KCA info must be updated. A write either replaces all common dictionaries and reports
 * whether any stored imito differed, or syncs one node's dictionaries. That sync uses an imito
 * over the combined content to skip rewriting an unchanged set and to drive the node's
 * dictionary-status transitions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

using Unity;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Directories
{
	public class DatabaseNodeInformationService : INodeInformationService
	{
		private readonly DirectoryFileNameManager directoryFileNameManager;
		private readonly IEntityRepository repository;

		[InjectionConstructor]
		public DatabaseNodeInformationService(IEntityRepository repository)
		{
			this.repository = repository;
			directoryFileNameManager = new DirectoryFileNameManager();
		}

		/// <summary>
		/// Returns an empty list when the repository gives no dictionaries, even for KeySet and
		/// CADataUpdate, and also for any type without a case.
		/// </summary>
		public List<KeyInfoPack> GetKeyInformationForNode(NetworkNode node, KeyInformationType keyInformationType)
		{
			var keyInfoList = new List<KeyInfoPack>();
			
			var dictionaries = repository.GetAllDictionariesForNode(node);
			var keyInformationPacker = new KeyInformationPacker();

			if (dictionaries != null)
			{
				switch (keyInformationType)
				{
					case KeyInformationType.Dictionary:
						keyInfoList.AddRange(dictionaries.Select(x => TransformToKeyInfoPack(x, node)));
						break;
					case KeyInformationType.KeySet:
						var keyInfoPack = keyInformationPacker.GetKeysForNode(node, repository, NeedUpdateKcaInfo(node), GetPackName(node));
						keyInfoList.Add(keyInfoPack);
						break;
					case KeyInformationType.CADataUpdate:
						var caInfoPack = keyInformationPacker.GetCAUpdatesForNode(node, repository, NeedUpdateKcaInfo(node), GetPackName(node));
						keyInfoList.Add(caInfoPack);
						break;
				}
			}
			return keyInfoList;
		}

		public Dictionary<string, byte[]> GetKeyInformationForUser(User user, byte[] keyDisk)
		{
			// The file name is the user's inner network id as four uppercase hex digits, for
			// example 26 gives "abn_001A.ke".
			return new Dictionary<string, byte[]>
			{
				{string.Format("abn_{0:X4}.ke", user.InnerNetworkIdentifier), keyDisk}
			};
		}

		/// <summary>
		/// Order matters here: HasChanges must read the stored imitos before
		/// DeleteAllCommonDictionaries removes them. The returned flag reflects that earlier
		/// comparison, not the outcome of the save.
		/// </summary>
		public bool SaveCommonDictionaries(List<AafRecord> newCommonDictionaries, IEntityRepository repository)
		{
			TrimContentByTempFile(newCommonDictionaries);
			var hasChanges = HasChanges(newCommonDictionaries, repository);
			var hasNMatrix = HasNMatrix(newCommonDictionaries);
			repository.DeleteAllCommonDictionaries(hasNMatrix);
			CreateCommonDictionaries(newCommonDictionaries, repository);
			return hasChanges;
		}

		public void SaveDictionariesForNode(NetworkNode node, IEnumerable<AafRecord> records, IEntityRepository repository)
		{
			// A record set may carry NMatrix or NodeName, but not both.
			if (records.Any(x => x.DictionaryType == DictionaryType.NMatrix) && records.Any(x => x.DictionaryType == DictionaryType.NodeName))
			{
				throw new ArgumentException();
			}
			// The imito covers all record contents concatenated in enumeration order, so the same
			// records in another order can give a different value.
			var imito = GetDictionariesImito(records.Select(aaf => aaf.GetContent()));
			// Unchanged content is only short-cut when the current status is NotRequested;
			// otherwise the else branch rewrites every dictionary even if the imito matches.
			if (imito == node.Imito && node.DictionaryStatus == KeyInformationStatus.NotRequested)
			{
				if (node.PreviousDictionaryStatus == KeyInformationStatus.NotRequested)
				{
					node.PrepareDictionarySending(repository);
				}

				// After a Loaded or Sent state, the node is told a key set must be generated and
				// its status is set back to that previous value.
				if (node.PreviousDictionaryStatus == KeyInformationStatus.Loaded ||
				    node.PreviousDictionaryStatus == KeyInformationStatus.Sent)
				{
					node.NotifyKcaRequiresKeySetGeneration(repository);
					node.SetDictionaryStatus(node.PreviousDictionaryStatus);
				}
			}
			else
			{
				// Maps each dictionary type stored for the node to the id of its stored
				// dictionary; both the updates and the deletions below use it.
				var types = repository.GetDictionaryTypesForNode(node.Id);
				var factory = new NetworkDictionaryFactory(repository);
				foreach (var record in records)
				{
					if (types.ContainsKey(record.DictionaryType))
					{
						repository.UpdateDictionaryContent(record.GetContent(), DateTime.UtcNow, types[record.DictionaryType]);
					}
					else
					{
						factory.Create(record.DictionaryType, node, record.GetContent(), DateTime.UtcNow);
					}
				}

				var generatedTypes = records.Select(record => record.DictionaryType);
				// Stored types absent from the new records are deleted, so the node ends up with
				// exactly the submitted types.
				var deleteTypeIds = types.Where(x => !generatedTypes.Contains(x.Key)).Select(x => x.Value);
				foreach (var deleteTypeId in deleteTypeIds)
				{
					var networkDictionary = repository.GetById<NetworkDictionary>(deleteTypeId);
					repository.Delete(networkDictionary);
				}

				node.Imito = imito;
				node.PrepareDictionarySending(repository);
			}
			repository.Save();
		}

		private void CreateCommonDictionaries(List<AafRecord> newCommonDictionaries, IEntityRepository repository)
		{
			foreach (var aafRecord in newCommonDictionaries)
			{
				// Uses a new factory and a Save for each record, so each common dictionary is
				// committed on its own.
				var factory = new NetworkDictionaryFactory(repository);
				var imito = aafRecord.GetImito();
				var dictionary = factory.CreateCommon(aafRecord.DictionaryType, aafRecord.GetContent(), DateTime.UtcNow, imito);
				repository.InsertCommonDictionary(dictionary);
				repository.Save();
			}
		}

		private int GetDictionariesImito(IEnumerable<byte[]> records)
		{
			// The stream is created with exactly the total length, so GetBuffer returns only the
			// written bytes; BitConverter then takes the first four bytes of the hash as the
			// imito.
			var size = records.Sum(i => i.Length);
			var ms = new MemoryStream(size);
			foreach (var record in records)
			{
				ms.Write(record, 0, record.Length);
			}
			var imitoContent = HashProvider.CalculateImito(ms.GetBuffer());
			return BitConverter.ToInt32(imitoContent, 0);
		}

		private string GetDictionaryName(NetworkNode node, DictionaryType dictionaryType)
		{
			return directoryFileNameManager.GetDirectoryFileName(node, dictionaryType);
		}

		private string GetPackName(NetworkNode node)
		{
			// Same four-hex-digit pattern as the user file name, for example 255 gives
			// "apn_00FF.ke".
			return string.Format("apn_{0:X4}.ke", node.InnerNetworkIdentifier);
		}

		private bool HasChanges(List<AafRecord> newCommonDictionaries, IEntityRepository repository)
		{
			foreach (var newDictionary in newCommonDictionaries)
			{
				// Takes the imito of the first stored common dictionary of the same type, or null
				// when there is none.
				var currentDictionaryImitoValue =
					repository.Query<CommonNetworkDictionary>().Where(x => x.DictionaryType == newDictionary.DictionaryType)
						.Select(x => x.Imito)
						.FirstOrDefault();
				// Types with no stored imito do not count as a change; the method returns true as
				// soon as one stored imito differs from the new record's.
				if (currentDictionaryImitoValue != null)
				{
					var imitoValue = newDictionary.GetImito();
					if (currentDictionaryImitoValue != imitoValue || currentDictionaryImitoValue == null)
					{
						return true;
					}
				}
			}
			return false;
		}

		private bool HasNMatrix(List<AafRecord> newCommonDictionaries)
		{
			return newCommonDictionaries.Any(x => x.DictionaryType == DictionaryType.NMatrix);
		}

		private bool NeedUpdateKcaInfo(NetworkNode node)
		{
			// The license container comes from the service locator, not from the constructor.
			var licenseContainter = ServiceLocator.Current.Resolve<LicenseContainer>();
			var licenseInfo = licenseContainter.LicenseInfo;
			if (licenseInfo == null)
			{
				return false;
			}
			// Certificates count as licensed when CA availability is above Forbidden, or when the
			// license is the Reg version and holds some certificates. Even then, an update is
			// needed only if a registered user of the node has IssueCertificate set.
			bool haveCertificatesLicenseValue = licenseInfo.AppTaskRegistrationAttributes.AvailabilityCA > LicenseValue.Forbidden ||
			                                       (licenseInfo.Version == LicenseVersion.Reg && licenseInfo.HasSomeCertificates());
			if (haveCertificatesLicenseValue)
			{
				return node.RegisteredUsers.Any(x => x.IssueCertificate);
			}
			return false;
		}

		private KeyInfoPack TransformToKeyInfoPack(NetworkDictionaryDto dictionaryDto, NetworkNode node)
		{
			return new KeyInfoPack
			{
				Name = GetDictionaryName(node, dictionaryDto.DictionaryType),
				Content = dictionaryDto.Content,
				DateCreated = dictionaryDto.Time
			};
		}

		private void TrimContentByTempFile(List<AafRecord> newCommonDictionaries)
		{
			// Each record is written to a temp file and emptied (length and capacity set to zero).
			// It is then refilled with the bytes read back from that file, and the file is
			// deleted.
			foreach (var aafRecord in newCommonDictionaries)
			{
				var manager = new FileManager();
				var tempPath = manager.WriteTempFile(aafRecord);
				aafRecord.SetLength(0);
				aafRecord.Capacity = 0;
				var content = manager.ReadFile(tempPath);
				manager.DeleteFile(tempPath);
				aafRecord.SetContent(content);
			}
		}
	}
}
