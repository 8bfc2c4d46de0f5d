/*
 * Base for loaders that read and write a file container by integer context id through a
 * repository.
 */
#region Usings

using Lantevan.WinNcc.Contracts;

#endregion

namespace Lantevan.WinNcc.Edm.Loaders
{
	public abstract class Loader : ILoader
	{
		public abstract FileContainer LoadContext(int contextId, IEntityRepository repository);
		public abstract void SaveContext(int contextId, FileContainer file, IEntityRepository repository);
	}
}
