/*
 * Imports certificate files for a trusted network when a certificate-file create or update
 * operation carries any of the TRL, P7S or CRL file keys. The handler reads the network's import
 * content, keeps its binary files, and tags each one by its file extension. It then writes them as
 * CertificateFile entities through a repository it resolves itself. A lone P7S file takes
 * precedence and is stored alone; only when there is none are the recognised CRL and TRL files
 * stored. Each stored file replaces any earlier file of the same network, type and name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Unity;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	[OperationExecutor(ObjectType = DomainModel.CertificateFile, OperationMode = OperationMode.Create)]
	[OperationExecutor(ObjectType = DomainModel.CertificateFile, OperationMode = OperationMode.Update)]
	public class CertificateFileOperationExecutor : OperationExecutorBase
	{
		/// <summary>
		/// Keys carry the leading dot and are upper case, matching the extension form built in
		/// GetCertificateFileTypeByFileName.
		/// </summary>
		private static readonly Dictionary<string, CertificateFileType> fileTypeMap =
			new Dictionary<string, CertificateFileType>();

		static CertificateFileOperationExecutor()
		{
			fileTypeMap[".CRL"] = CertificateFileType.Crl;
			fileTypeMap[".TRL"] = CertificateFileType.Trl;
			fileTypeMap[".P7S"] = CertificateFileType.P7s;
		}

		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			try
			{
				// These keys only decide whether to import; their values are not read here, and
				// the file contents come from the network's import content instead.
				bool containsTrl = operation.OperationData.Contains("TrlFiles");
				bool containsP7S = operation.OperationData.Contains("P7SFiles");
				bool containsCrl = operation.OperationData.Contains("CrlFiles");
				if (containsTrl || containsP7S || containsCrl)
					using (IEntityRepository newRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
					{
						// The Network is looked up with the new repository, the same one that
						// later adds and saves the files.
						Network trustedNetwork = GetValueFromCacheByParameterName<Network>("Network", operation, cache, newRepository);
						IEnumerable<Tuple<string, byte[], CertificateFileType>> filesContentFromDatabase = GetFilesContentFromDatabase(newRepository, trustedNetwork.Number);
						// SingleOrDefault throws if the import holds more than one P7S file; that
						// exception passes through the catch below and is rethrown.
						Tuple<string, byte[], CertificateFileType> pkcsFileContent = filesContentFromDatabase.SingleOrDefault(item => item.Item3 == CertificateFileType.P7s);
						if (pkcsFileContent != null)
						{
							AddCertificateFile(trustedNetwork, pkcsFileContent, newRepository);
						}
						else
						{
							foreach (Tuple<string, byte[], CertificateFileType> fileContent in filesContentFromDatabase.Where(item => item.Item3 != CertificateFileType.P7s))
							{
								// Files typed Unknown are skipped, so only CRL and TRL files are
								// stored on this path.
								if (fileContent.Item3 != CertificateFileType.Unknown)
									AddCertificateFile(trustedNetwork, fileContent, newRepository);
							}
						}
						// One Save commits every added file; deletions of replaced files were
						// already saved inside AddCertificateFile.
						newRepository.Save();
					}
				// Null is returned whether or not anything was imported.
				return null;
			}
			catch (Exception ex)
			{
				// Failures are logged, reported as a generic error message for this object type
				// and mode, then rethrown.
				WinNccLogger.WriteError(ex, "RplRequests");
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, string.Empty, operation.OperationMode));
				throw;
			}
		}

		private static void AddCertificateFile(Network trustedNetwork, Tuple<string, byte[], CertificateFileType> file, IEntityRepository repositoryWithEvents)
		{
			QueryObject queryObject = new QueryObject(DomainModel.CertificateFile, false, false);
			queryObject.Filters["Network.Id"] = trustedNetwork.Id;
			queryObject.Filters["fileTypeId"] = file.Item3;
			queryObject.Filters["FileName"] = file.Item1;
			// The match is by network id, file type and file name, so a file with the same name
			// but another type is left in place.
			CertificateFile oldCertFile = repositoryWithEvents.GetEntityObjectsByQuery(queryObject).OfRealType<CertificateFile>().FirstOrDefault();

			if (oldCertFile != null)
			{
				// The old entity is deleted and saved at once, before the new one is added; the
				// addition itself is saved later by the caller.
				repositoryWithEvents.Delete(oldCertFile);
				repositoryWithEvents.Save();
			}

			CertificateFile certFile = new CertificateFile(file.Item3, file.Item1, file.Item2, trustedNetwork);
			//Обновление сертификата отрабатывает по процедуре "удалить значение и добавить новое".
			repositoryWithEvents.Add(certFile);
		}

		private CertificateFileType GetCertificateFileTypeByFileName(string fileName)
		{
			// Path.GetExtension includes the dot, so "list.crl" gives ".CRL" and maps to Crl; a
			// name without an extension gives an empty string, which is not a key in the map.
			string extension = Path.HasExtension(fileName) ? Path.GetExtension(fileName).ToUpper() : string.Empty;
			CertificateFileType certificateFileType;
			// On a miss, TryGetValue leaves the default CertificateFileType value.
			fileTypeMap.TryGetValue(extension, out certificateFileType);
			return certificateFileType;
		}

		private IEnumerable<Tuple<string, byte[], CertificateFileType>> GetFilesContentFromDatabase(IEntityRepository repository, int trustedNetworkNumber)
		{
			IEnumerable<Tuple<string, byte[], CertificateFileType>> files = Enumerable.Empty<Tuple<string, byte[], CertificateFileType>>();
			ImportContent importContent = repository.GetImportContent(trustedNetworkNumber);
			// Missing import content or a missing file list yields an empty sequence. Otherwise
			// only Binary files are taken, and ToArray builds the tuples once, so the caller's
			// repeated queries do not rerun the mapping.
			if (importContent != null && importContent.ImportFiles != null)
				files = importContent.ImportFiles
					.Where(importFile => importFile.ImportFileType == ImportFileType.Binary)
					.Select(importFile => new Tuple<string, byte[], CertificateFileType>(
																														importFile.Name,
																														importFile.Content,
																														GetCertificateFileTypeByFileName(importFile.Name))
						).ToArray();
			return files;
		}
	}
}
