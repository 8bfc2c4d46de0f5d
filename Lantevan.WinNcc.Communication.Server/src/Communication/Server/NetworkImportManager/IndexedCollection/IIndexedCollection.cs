/*
 * Extends ICollection with per-property indexes that are created, checked and removed through
 * property-selector expressions, with name-based overloads for checking and reading.
 */
using System.Linq.Expressions;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection
{
  public interface IIndexedCollection<T> : ICollection<T>
  {
    ICollection<T> Collection { get; }

    bool ContainsIndex<TParameter>(Expression<System.Func<T, TParameter>> propertyExpression);

    bool ContainsIndex(string propertyName);

    void CreateIndexFor<TParameter>(Expression<System.Func<T, TParameter>> propertyExpression);    

    /// <summary>
    /// An index maps int keys to lists of ProxyObject entries, so several items can share one key.
    /// </summary>
    Dictionary<int, IList<ProxyObject>> GetIndexByPropertyName(string propertyName);

    bool RemoveIndexFor<TParameter>(Expression<System.Func<T, TParameter>> propertyExpression);

    void UpdateIndexValue(string propertyName, object oldValue);
  }
}
