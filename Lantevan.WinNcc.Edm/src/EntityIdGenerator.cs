using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using System.Threading;
using Lantevan.WinNcc.Edm.Connections;

namespace Lantevan.WinNcc.Edm
{
    public static class EntityIdGenerator
    {
		/// <summary>
		/// Shared by all threads. Registration is expected before use, since the dictionary itself
		/// has no locking.
		/// </summary>
		private static readonly IDictionary<Type, TypeInfo> cache = new Dictionary<Type, TypeInfo>();

		private class TypeInfo
		{
			public string TableName { get; set; }
			private int currentId;
		    
		    public void Initialaze(int maxId)
		    {
		        currentId = maxId;
		    }

		    public int NextId()
		    {
				// Atomic, so concurrent callers never receive the same number once counting
				// starts.
				return Interlocked.Increment(ref currentId);
		    }
		}

		/// <summary>
		/// Регистрация типа с указанием таблицы, для поиска максимальных и заведения счетчика.
		/// </summary>
		public static void Register<T>(string tableName)
            where T : EntityKeyObject
        {
			// Registering a type again replaces its counter, losing the current value until
			// Initialize runs.
			cache[typeof (T)] = new TypeInfo() { TableName = tableName};
        }

		/// <summary>
		/// Возвращает следующий идентификатор.
		/// </summary>
		/// <typeparam name="T">Счетчик создается под тип. Тип должен быть зарегистрирован!</typeparam>
		public static int NextId<T>()
			where T : EntityKeyObject
		{
			// Throws KeyNotFoundException for an unregistered type. Before Initialize the counter
			// starts from zero, giving 1.
			return cache[typeof(T)].NextId();
		}

		/// <summary>
		/// Инициализирует счетчики максимальным илентификатором из базы.
		/// </summary>
		public static void Initialize(ConnectionFactory connectionFactory)
		{
			// One connection serves every registered table. Types registered later are not
			// initialized.
			using(var connection = connectionFactory.Create())
			{
				connection.Open();
				foreach (var typeInfo in cache.Values)
				{
					var maxId = GetMaxIdForTable(connection, typeInfo.TableName);
					typeInfo.Initialaze(maxId);
				}
			}
		}

		/// <summary>
		/// Получение максимального идентификатора в таблице.
		/// </summary>
		/// <param name="connection">Соединение</param>
		/// <param name="tableName">Имя таблицы</param>
		/// <returns>Идентификатор для таблицы</returns>
		private static int GetMaxIdForTable(SqlConnection connection, string tableName)
		{
			// The table name is inserted into the SQL text verbatim, so it must be a valid,
			// possibly bracketed, table name.
			using(var command = new SqlCommand(string.Format("select max(Id) from {0}", tableName), connection))
			{
				var value = command.ExecuteScalar();
				// An empty table yields 1, so its first issued number is 2. A table whose max is
				// 40 gives 41 next.
				return value == DBNull.Value ? 1 : (int)value;
			}
		
		}

		/// <summary>
		/// Возвращает имя таблицы для типа.
		/// </summary>
		/// <typeparam name="T">Тип.</typeparam>
		/// <returns>Если тип зарегистрирован - имя таблицы.</returns>
		public static string GetTableName<T>()
			where T : EntityKeyObject
		{
			return cache[typeof (T)].TableName;
		}
	}
}
