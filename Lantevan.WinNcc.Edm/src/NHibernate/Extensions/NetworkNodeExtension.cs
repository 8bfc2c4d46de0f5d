/*
 * Picks a node's DomainModel flag from its unproxied class.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.Extensions;

namespace Lantevan.WinNcc.Edm.NHibernate.Extensions
{
	public static class NetworkNodeExtension
	{
		/// <summary>
		///     Получить модель для узла
		/// </summary>
		/// <param name="node">Узел</param>
		/// <returns>Модель</returns>
		public static DomainModel GetDomainModel(this NetworkNode node)
		{
			var type = node.GetRealType();

			// The type checks are exact, so a subclass of any of these three types does not match
			// and falls through to the combined result.
			if (type == typeof(Workstation))
			{
				return DomainModel.Workstation;
			}
			if (type == typeof(Coordinator))
			{
				return DomainModel.Coordinator;
			}
			if (type == typeof(Endpoint))
			{
				return DomainModel.Endpoint;
			}
			// Any other class yields all three flags combined.
			return DomainModel.Workstation | DomainModel.Coordinator
					| DomainModel.Endpoint;
		}
	}
}
