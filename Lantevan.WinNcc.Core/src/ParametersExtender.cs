using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lantevan.WinNcc.Core
{
	/// <summary>
	/// Методы для перегружаемых методов обращения к бд по коллекции
	/// </summary>
	public static class ParametersExtender
	{
		private const string StringRepresentationForNullReference = "null";

		/// <summary>
		/// Преобразует коллекцию в строку, в которой элементы разделены вертикальной чертой.
		/// </summary>
		/// <param name="items">Коллекция.</param>
		/// <returns>Строка с вертикальной чертой.</returns>
		public static string ToCommaSeparatedString<T>(this IEnumerable<T> items)
		{
			// Null or empty input gives an empty string, not "|". Otherwise every item is wrapped
			// in bars, e.g. {1,null} gives "|1|null|".
			if (items == null || items.Count() == 0)
			{
				return string.Empty;
			}

			var stringBulder = new StringBuilder("|");

			foreach (var item in items)
			{
				// Null items are written as the literal "null" so they stay distinguishable from
				// empty strings.
				stringBulder.AppendFormat("{0}|", item.IsNull());
			}

			return stringBulder.ToString();
		}

		/// <summary>
		/// Проверят объект на null и возвращает строковое представление.
		/// </summary>
		/// <param name="obj">Объект для проверки.</param>
		/// <returns>Строковое представление.</returns>
		private static string IsNull(this object obj)
		{
			return obj == null
				? StringRepresentationForNullReference
				: obj.ToString();
		}
	}
}
