using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Stubs.SqlServer;
using System.Xml;
using NHibernate;
using NHibernate.Engine;
using NHibernate.Type;
using NHibernate.SqlTypes;

namespace Lantevan.WinNcc.Edm.NHibernate.Utils
{
    /// <summary>
    /// Тип выходного параметра SQL Server Table Valued Parameters
    /// </summary>
    public class Sql2008Structured : IType, ICacheAssembler
    {
        /// <summary>
        /// Holds the SQL Server table type name that is passed as the parameter's TypeName when the
        /// command runs.
        /// </summary>
        private readonly string sqlType = string.Empty;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="sqlType">Псевдоним типа в SQL Server. Пример: [Ncc].[IntArray]</param>
        public Sql2008Structured(string sqlType)
        {
            // The name must include the schema, as in [Ncc].[IntArray], so the table type is
            // resolved on the server.
            this.sqlType = sqlType;
        }

        #region Implementation of IType

        /// <summary>
        /// True если этот тип, есть any type представитель (полиморфная ассоциация)
        /// </summary>
        public bool IsAnyType { get; private set; }

        /// <summary>
        /// True если этот тип есть любой тип ассоциации (ссылка на другую сущность)
        /// </summary>
        public bool IsAssociationType { get; private set; }

        /// <summary>
        /// True если это тип коллекции
        /// </summary>
        public bool IsCollectionType { get { return true; } }

        /// <summary>
        /// True если тип является составным типом ссылающихся на значения
        /// </summary>
        public bool IsComponentType { get; private set; }

        /// <summary>
        /// True если это Entity тип
        /// </summary>
        public bool IsEntityType { get; private set; }

        /// <summary>Is this type mutable<br/></summary>
        public bool IsMutable { get; private set; }

        /// <summary>
        /// Is this type dirty and need to be updated
        /// </summary>
        /// <param name="old">the old value</param>
        /// <param name="current">the current value</param>
        /// <param name="session">The session from which this request originates.</param>
        /// <returns>True if the field is dirty</returns>
        public bool IsDirty(object old, object current, ISessionImplementor session)
        {
            // This type only writes parameters; every read, compare, cache and dirty-check member
            // throws, so it must not be mapped to an entity property.
            throw new NotSupportedException();
        }

        public bool IsDirty(object old, object current, bool[] checkable, ISessionImplementor session)
        {
            throw new NotSupportedException();
        }

        ///<summary>
        /// Is the state given "modified" from the current state for the property?
        /// </summary>
        /// <param name="oldHydratedState">the current database state, or <tt>null</tt> if unknown</param>
        /// <param name="currentState">the current in-memory value</param>
        /// <param name="checkable">
        /// An array of booleans indicating which mapped columns are to be checked for
        /// modification and returned by <paramref name="NHibernate.Type.IType.ToColumnNullness(object,NHibernate.Engine.IMapping)">ToColumnNullness</paramref>.
        /// This is ultimately a concatenation of the results of to ToColumnNullness for all the property's types.
        /// </param>
        /// <param name="session">The session from which this request originates.</param>
        /// <returns>True if the field has been modified</returns>
        public bool IsModified(object oldHydratedState, object currentState, bool[] checkable, ISessionImplementor session)
        {
            throw new NotSupportedException();
        }

        public object ResolveIdentifier(object value, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        public object FromXMLNode(XmlNode xml, IMapping factory)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One column span matches the single structured parameter that NullSafeSet fills.
        /// </summary>
        public int GetColumnSpan(IMapping mapping)
        {
            return 1;
        }

        /// <summary>
        /// Get the hashCode for the Object
        /// </summary>
        /// <param name="x">The object to get the hashCode for</param>
        /// <returns></returns>
        public int GetHashCode(object x)
        {
            throw new NotSupportedException();
        }

        public int GetHashCode(object x, ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        public IType GetSemiResolvedType(ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        public object Hydrate(DbDataReader rs, string[] names, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Are two objects equal?
        /// </summary>
        /// <param name="x">The left object to compare</param>
        /// <param name="y">The right object to compare</param>
        /// <returns>true if the objects are equal, otherwise false</returns>
        public bool IsEqual(object x, object y)
        {
            throw new NotSupportedException();
        }

        public bool IsEqual(object x, object y, ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Are two objects the same?
        /// </summary>
        /// <param name="x">The left object to compare</param>
        /// <param name="y">The right object to compare</param>
        /// <returns>true if the objects are the same, otherwise false</returns>
        public bool IsSame(object x, object y)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get a copy of the value. This method only makes a difference to mutable objects.
        /// </summary>
        /// <param name="val">The object to copy</param>
        /// <param name="factory">The current ISessionFactory</param>
        /// <returns>A copy, or the original object if the type is not mutable</returns>
        public object DeepCopy(object val, ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        public object NullSafeGet(DbDataReader rs, string[] names, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get the value from a reader resulting from a SELECT
        /// </summary>
        /// <param name="rs">An IDataReader positioned on the appropriate row</param>
        /// <param name="name">The name of the field to retrieve the value from</param>
        /// <param name="session">The session from which the request originates</param>
        /// <param name="owner">The instance of the object owning the property</param>
        /// <returns>A property value converted from the field of the IDataReader</returns>
        public object NullSafeGet(DbDataReader rs, string name, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a string representation of the property to an IDbCommand, handling nulls.
        /// </summary>
        /// <param name="st">An IDbCommand to write the value to</param>
        /// <param name="value">The value to write</param>
        /// <param name="index">The parameter position to start the write at. IDbCommands have a one-based index, so the first value NullSafeSet
        /// writes to is in position 1.</param>
        /// <param name="settable">An array of booleans indicating which mapped columns are to be written to the IDbCommand.
        /// This is ultimately a concatenation of the results of <paramref name="IType.ToColumnNullness"/> for all the Type's properties.</param>
        /// <param name="session">The session from which the request originates.</param>
        public void NullSafeSet(DbCommand st, object value, int index, bool[] settable, ISessionImplementor session)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This overload is the only working path: it turns the already created parameter at index
        /// into a table-valued parameter.
        /// </summary>
        public void NullSafeSet(DbCommand st, object value, int index, ISessionImplementor session)
        {
            // Only SqlClient supports Structured; any other provider throws NotSupportedException.
            if (st is SqlCommand)
            {
                var sqlCmd = st as SqlCommand;

                // SqlDbType must be Structured before TypeName is taken into account by SqlClient.
                sqlCmd.Parameters[index].SqlDbType = SqlDbType.Structured;
                sqlCmd.Parameters[index].TypeName = sqlType;
                // The value is passed through as is; it should be a DataTable (or another source
                // SqlClient accepts for table-valued parameters) whose columns match the server
                // type.
                sqlCmd.Parameters[index].Value = value;
            }
            else
                throw new NotSupportedException();
        }

        public object Replace(object original, object target, ISessionImplementor session, object owner, System.Collections.IDictionary copiedAlready)
        {
            throw new NotSupportedException();
        }

        public object Replace(object original, object target, ISessionImplementor session, object owner, System.Collections.IDictionary copyCache, ForeignKeyDirection foreignKeyDirection)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is used when serializing a persistent object, to obtain
        /// the property value in a format suitable for storing in the second
        /// level cache
        /// </summary>
        /// <param name="value">The property value</param>
        /// <param name="session">Session from which this request originates</param>
        /// <param name="owner">The object containing the property</param>
        /// <returns>A disassembled representation of the property value.</returns>
        public object Disassemble(object value, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is used to "re" hydrate the cached value into its <see cref="Type.AssembledClass">AssembledClass</see> form.
        /// </summary>
        /// <param name="cached">The data maintained in the query cache.</param>
        /// <param name="session">The session from which the request originates</param>
        /// <param name="owner">the instance of the object owning the property</param>
        /// <returns>An assembled instance from the cached state</returns>
        public object Assemble(object cached, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        public void BeforeAssemble(object cached, ISessionImplementor session)
        {
            throw new NotSupportedException();
        }

        public object SemiResolve(object value, ISessionImplementor session, object owner)
        {
            throw new NotSupportedException();
        }

        public string ToLoggableString(object value, ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        public bool[] ToColumnNullness(object value, IMapping mapping)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The name by which this <see cref="Type">type</see> is registered with the <see cref="TypeFactory">TypeFactory</see>.
        /// </summary>
        public string Name { get; private set; }

        public Type ReturnedClass { get; private set; }

        /// <summary>
        /// DbType.Object is a placeholder column type; the real type is set later in NullSafeSet.
        /// </summary>
        public SqlType[] SqlTypes(IMapping mapping)
        {
            return new SqlType[] { new SqlType(DbType.Object) };
        }

        public bool IsXMLElement { get; private set; }

        public void SetToXMLNode(XmlNode node, object value, ISessionFactoryImplementor factory)
        {
            throw new NotSupportedException();
        }

        public int Compare(object x, object y)
        {
            throw new NotSupportedException();
        }
        #endregion
        #region Asynchronous members

        /// <summary>
        /// Asynchronous forms of the members above; only NullSafeSetAsync works, like NullSafeSet.
        /// </summary>
        public Task NullSafeSetAsync(DbCommand st, object value, int index, ISessionImplementor session, CancellationToken cancellationToken)
        {
            NullSafeSet(st, value, index, session);
            return Task.CompletedTask;
        }

        public Task NullSafeSetAsync(DbCommand st, object value, int index, bool[] settable, ISessionImplementor session, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<bool> IsDirtyAsync(object old, object current, ISessionImplementor session, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<bool> IsDirtyAsync(object old, object current, bool[] checkable, ISessionImplementor session, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<bool> IsModifiedAsync(object oldHydratedState, object currentState, bool[] checkable, ISessionImplementor session, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> NullSafeGetAsync(DbDataReader rs, string[] names, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> NullSafeGetAsync(DbDataReader rs, string name, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> HydrateAsync(DbDataReader rs, string[] names, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> ResolveIdentifierAsync(object value, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> SemiResolveAsync(object value, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> ReplaceAsync(object original, object target, ISessionImplementor session, object owner, System.Collections.IDictionary copiedAlready, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> ReplaceAsync(object original, object target, ISessionImplementor session, object owner, System.Collections.IDictionary copyCache, ForeignKeyDirection foreignKeyDirection, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> DisassembleAsync(object value, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task<object> AssembleAsync(object cached, ISessionImplementor session, object owner, CancellationToken cancellationToken) => throw new NotSupportedException();

        public Task BeforeAssembleAsync(object cached, ISessionImplementor session, CancellationToken cancellationToken) => throw new NotSupportedException();

        #endregion
    }
}
