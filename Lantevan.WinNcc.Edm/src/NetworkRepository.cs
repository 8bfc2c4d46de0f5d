/*
 * Finds networks and their export and import data through LINQ, Criteria and QueryOver. The
 * network flagged IsOwnNetwork is the own network, and every other network counts as trusted. The
 * GetImportContent overloads pick import content for a network number while skipping the one
 * recorded as last processed.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm
{
    public class NetworkRepository : Repository<Network>
    {
        public NetworkRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Lets derived types be constructed without passing a unit of work; SuchNetworkExists is
        /// virtual for them to override.
        /// </summary>
        protected NetworkRepository()
        {
        }

        public Export GetExportByIdentifier(int exportIdentifier)
        {
            // Projects every network to its Export and returns the first export with the given id,
            // or null.
            return Query().Select(x => x.Export).FirstOrDefault(x => x.Id == exportIdentifier);
        }

        public Export GetExportByNetworkIdentifier(int networkIdentifier)
        {
            Network network = GetNetworkByIdentifier(networkIdentifier);
            // If no network has this id, network is null and reading Export throws.
            return network.Export;
        }

        /// <summary>
        /// Returns import content for the number other than the last processed one. For example, if
        /// contents 4 and 5 exist for number 12 and 4 was last processed, it returns 5. The query
        /// sets no order, so with several candidates any one of them may come first.
        /// </summary>
        public ImportContent GetImportContent(int trustedNetworkNumber)
        {
            Network trustedNetwork = GetNetworkByNumber(trustedNetworkNumber);
            ICriteria criteria = UnitOfWork.CreateCriteria<ImportContent>().Add(Restrictions.Eq("NetworkNumber", trustedNetworkNumber));
            if (trustedNetwork != null && trustedNetwork.Import != null && trustedNetwork.Import.LastProcessedImportContent != null)
            {
                criteria.Add(Restrictions.Not(Restrictions.Eq("Id", trustedNetwork.Import.LastProcessedImportContent.Id)));
            }

            var importContent = criteria.List<ImportContent>().FirstOrDefault();
            return importContent;
        }

        /// <summary>
        /// Same selection as the overload that takes a number, but it uses the given network
        /// without looking it up, so trustedNetwork must not be null.
        /// </summary>
        public ImportContent GetImportContent(Network trustedNetwork)
        {
            ICriteria criteria = UnitOfWork.CreateCriteria<ImportContent>().Add(Restrictions.Eq("NetworkNumber", trustedNetwork.Number));
            if (trustedNetwork.Import != null && trustedNetwork.Import.LastProcessedImportContent != null)
            {
                criteria.Add(Restrictions.Not(Restrictions.Eq("Id", trustedNetwork.Import.LastProcessedImportContent.Id)));
            }

            var importContent = criteria.List<ImportContent>().FirstOrDefault();
            return importContent;
        }

        public Network GetNetworkByIdentifier(int identifier)
        {
            return Query()
                .FirstOrDefault(x => x.Id == identifier);
        }

        public Network GetNetworkByNumber(int number)
        {
            // Take(1) keeps SingleOrDefault from failing when several networks share a number; the
            // result is null when none match.
            return UnitOfWork.Session.QueryOver<Network>()
                .Where(x => x.Number == number)
                .Take(1)
                .SingleOrDefault<Network>();
        }

        public Network GetOwnNetwork()
        {
            return UnitOfWork.Session.QueryOver<Network>()
                .Where(x => x.IsOwnNetwork)
                .Take(1)
                .SingleOrDefault<Network>();
        }

        public List<Network> GetTrustedNetworks()
        {
            // Every network not flagged as own, possibly an empty list.
            return UnitOfWork.Session.QueryOver<Network>()
                .Where(x => x.IsOwnNetwork == false)
                .List()
                .ToList();
        }

        public virtual bool SuchNetworkExists(string name)
        {
            return Query().Count(x => x.Name == name) > 0;
        }
    }
}
