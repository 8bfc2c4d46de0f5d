/*
 * Stores and finds envelope records through the repository passed into each call. Loading looks an
 * envelope up by its transport name, and saving creates it, links its network nodes and saves
 * once.
 */
#region Usings

using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Properties;

#endregion

namespace Lantevan.WinNcc.Edm.Loaders
{
	/// <summary>
	/// Загрузчик контекста для конвертов
	/// </summary>
	public class EnvelopeLoader : IEnvelopeLoader
	{
		public EnvelopInfo LoadContext(string envelopeName, IEntityRepository repository)
		{
			return repository.GetEnvelopeByTransportName(envelopeName);
		}

		public Envelope SaveContext(string envelopeName, EnvelopeContentType envelopeContentType, DateTime sentDate, IEnumerable<Tuple<NetworkNode, string>> networkNodes, IEntityRepository repository)
		{
			if (repository == null)
			{
				// Both checks run before anything is added, so a null repository or a blank or
				// whitespace name leaves the repository untouched.
				throw new ArgumentNullException(Resources.RepositoryCannotBeNull);
			}

			if (string.IsNullOrWhiteSpace(envelopeName))
			{
				throw new ArgumentNullException(Resources.envelopeNameNotInitialized);
			}
			
			var envelope = new Envelope(envelopeName, envelopeContentType, sentDate);
			repository.Add(envelope);

			envelope.AddNetworkNodes(networkNodes, repository);

			// сохраняем то что получилось
			repository.Save();

			return envelope;
		}
	}
}
