/*
 * Applies the conditions of a link query object to NHibernate criteria and returns the resulting
 * criteria.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    using global::NHibernate;
    using global::NHibernate.Dialect;

    using Lantevan.WinNcc.Contracts.QueryObjects;

    public interface ILinkPropertyTranslator
    {
        ICriteria Apply(ICriteria criteria, QueryLinkObject query);
    }
}
