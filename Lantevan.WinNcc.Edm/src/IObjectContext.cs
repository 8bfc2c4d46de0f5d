/*
 * Object context contract whose members match the signatures of Entity Framework's ObjectContext:
 * connection, metadata, state tracking, adding, attaching, detaching and deleting entities,
 * queries, store commands and saving.
 */
namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Data.Entity.Core;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;

    /// <summary>
    /// Контекст объектов модели данных.
    /// </summary>
    public interface IObjectContext : IDisposable
    {
        event EventHandler SavingChanges;

        DbConnection Connection { get; }

        string DefaultContainerName { get; }

        MetadataWorkspace MetadataWorkspace { get; }

        ObjectStateManager ObjectStateManager { get; }

        void AddObject(string entitySetName, object entity);

        void Attach(IEntityWithKey entity);

        ObjectQuery<T> CreateQuery<T>(string queryString, params ObjectParameter[] parameters);

        void DeleteObject(object entity);

        void Detach(object entity);

        int ExecuteScalarFunction(string functionName, DbParameter[] parameters);

        int ExecuteStoreCommand(string commandText, params object[] parameters);

        ObjectResult<TElement> ExecuteStoreQuery<TElement>(string commandText, params object[] parameters);

        /// <summary>
        /// This overload also names the entity set and the merge option that decides how results
        /// are merged with already tracked entities.
        /// </summary>
        ObjectResult<TElement> ExecuteStoreQuery<TElement>(string commandText, string entitySetName, MergeOption mergeOption, params object[] parameters);

        object GetObjectByKey(EntityKey key);

        /// <summary>
        /// Loads the named navigation property of the entity using the given merge option.
        /// </summary>
        void LoadProperty(object entity, string navigationProperty, MergeOption mergeOption);

        /// <summary>
        /// The refresh mode decides whether store values or client values win for the listed
        /// entities.
        /// </summary>
        void Refresh(RefreshMode refreshMode, IEnumerable entities);

        int SaveChanges();

        ObjectResult<TEntity> Translate<TEntity>(DbDataReader reader, string entitySetName, MergeOption mergeOption);

        /// <summary>
        /// Unlike GetObjectByKey, this reports through its bool result whether the key was found
        /// and hands the object back in the out value.
        /// </summary>
        bool TryGetObjectByKey(EntityKey key, out object value);
    }
}
