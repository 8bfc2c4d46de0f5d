/*
 * Keeps software update packages as files in the update catalog, with a SoftwareUpdate entity
 * recording type, name and version in the repository. Every path is built from the catalog and
 * GetUpdateFileName, so save, load and delete agree on one file per type and version.
 */
#region Usings

using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using NHibernate;
using Path = System.IO.Path;

#endregion

namespace Lantevan.WinNcc.Edm.Loaders
{
	public class SoftwareUpdateStore : Loader
	{
		private readonly IFileManager fileManager;

		public SoftwareUpdateStore(IFileManager fileManager)
		{
			this.fileManager = fileManager;
		}

		/// <summary>
		/// Any exception from building the path or deleting the file is logged and not rethrown.
		/// </summary>
		public void DeleteContext(SoftwareUpdateType softwareUpdateType, string version)
		{
			try
			{
				string path = Path.Combine(ApplicationCatalogConstants.SoftwareUpdateCatalog, GetUpdateFileName(softwareUpdateType, version));
				fileManager.DeleteFile(path);
			}
			catch (System.Exception e)
			{
				WinNccLogger.WriteError(e, "SoftwareUpdating");
			}
		}

		public override FileContainer LoadContext(int contextId, IEntityRepository repository)
		{
			var context = repository.GetById<SoftwareUpdate>(contextId);
			// The entity is detached from the repository before the overload below builds the
			// container from its type and version.
			repository.Detach(context);
			return LoadContext(context);
		}

		public FileContainer LoadContext(SoftwareUpdate softwareUpdate)
		{
			if (softwareUpdate == null)
			{
				return null;
			}

			var path = Path.Combine(ApplicationCatalogConstants.SoftwareUpdateCatalog, GetUpdateFileName(softwareUpdate.SoftwareUpdateType, softwareUpdate.Version));

			if (fileManager.FileExists(path))
			{
				// The container gets the bare file name, not the full path, and the read stream
				// opened here is not closed by this method.
				return new SoftwareUpdateFileContainer(GetUpdateFileName(softwareUpdate.SoftwareUpdateType, softwareUpdate.Version),
													   fileManager.OpenRead(path), softwareUpdate.SoftwareUpdateType,
													   softwareUpdate.Version);
			}

			string message = string.Format("Не удалось найти файл {0}", path);

			WinNccLogger.WriteError(message, "SoftwareUpdating");

			return null;
		}

		/// <exception cref="BusinessRuleException">При ошибке сохранения значения свойства обновления.</exception>
		public override void SaveContext(int contextId, FileContainer file, IEntityRepository repository)
		{
			try
			{
				WinNccLogger.WriteMethodParameters(string.Format("Context Id:{0}", contextId), "SoftwareUpdating");
				var content = file as SoftwareUpdateFileContainer;
				if (content == null)
				{
					throw new System.ArgumentException(Resources.WrongFileContainerType, "file");
				}
				// contextId is cast to the update type, so the caller passes the enum value rather
				// than an entity id.
				var entity = new SoftwareUpdate(((SoftwareUpdateType)contextId), content.Name, content.Version) { DateUpdated = System.DateTime.Now };
				repository.Add(entity);
				repository.Save();
				// The entity is saved before the file is written, then saved again and detached
				// after it.
				System.GC.Collect(2);

				InsertFile(content.Content, entity);

				System.GC.Collect(2);

				repository.Save();
				repository.Detach(entity);
			}
			catch (PropertyValueException e)
			{
				// Only NHibernate's PropertyValueException is wrapped as a BusinessRuleException;
				// the ArgumentException above and other errors pass through unchanged.
				WinNccLogger.WriteError(e, "SoftwareUpdating");
				throw new BusinessRuleException(Resources.ErrorOccuredWhenSavingSoftwareUpdate, e);
			}
		}

		private string GetUpdateFileName(SoftwareUpdateType updateType, string updateVersion)
		{
			// For version 2.1 the name is the update type's enum name followed by _2.1.lzh.
			return string.Format("{0}_{1}.lzh",updateType, updateVersion);
		}

		private void InsertFile(Stream stream, SoftwareUpdate softwareUpdate)
		{
			// The catalog directory is created first so CreateFile has a folder to write into even
			// if the catalog does not exist yet.
			fileManager.CreateDirectory(ApplicationCatalogConstants.SoftwareUpdateCatalog);
			string path = Path.Combine(ApplicationCatalogConstants.SoftwareUpdateCatalog, GetUpdateFileName(softwareUpdate.SoftwareUpdateType, softwareUpdate.Version));			
			fileManager.CreateFile(stream, path);
		}
	}
}
