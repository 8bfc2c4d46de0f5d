/*
 * Builds IEntityRepository instances, either resolved from the service locator or over an
 * event-free UnitOfWork.
 */
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Edm
{
	public static class RepositoryFactory
	{
		public static IEntityRepository Create()
		{
			return ServiceLocator.Current.Resolve<IEntityRepository>();
		}

		public static IEntityRepository CreateWithoutEvents()
		{
			return new EntityRepository(UnitOfWork.CreateWithoutEvents());
		}
	}
}
