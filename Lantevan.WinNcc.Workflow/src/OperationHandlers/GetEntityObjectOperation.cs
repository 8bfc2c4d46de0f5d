namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using NHibernate;

    /// <summary>
    /// Operation for getting information about one entity by specified criteria.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.None, OperationMode = OperationMode.Retrieve)]
    public class GetEntityObjectOperation : OperationExecutorBase
    {
        /// <summary>
        /// The execute operation.
        /// </summary>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <returns>
        /// The <see cref="OperationResult"/>.
        /// </returns>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Every operation parameter becomes an equality filter on the queried type.
            var query = new QueryObject(operation.ObjectType, false, false);
            foreach (var parameter in operation.OperationData)
            {
                // Guid values stand for objects referenced in the cache; they are resolved to
                // their entity Id before being used as a filter.
                if (parameter.Value is Guid)
                {
                    // if parameter's value contains interconnected objects
                    var connectedObject = this.GetValueFromCacheByParameterName<EntityKeyObject>(parameter.Key, operation, cache, repository);
                    query.Filters.AddProperty(parameter.Key, connectedObject.Id);
                }
                else
                {
                    query.Filters.AddProperty(parameter.Key, parameter.Value);
                }
            }

            // Only the first match is used; when nothing matches, or the match is not an
            // INccEntity2, null is returned.
            var entity = repository.GetEntityObjectsByQuery(query).FirstOrDefault() as INccEntity2;
            // NHibernateUtil.GetClass gives the real entity class even when the object is an
            // NHibernate proxy.
            return entity != null ? new OperationResult(entity.Id, NHibernateUtil.GetClass(entity)) : null;
        }
    }
}
