/*
 * Produces the next name in a numbered series by incrementing a trailing "(n)" or adding "(1)",
 * keeping the result within 50 characters, e.g. "Report" gives "Report(1)" and "Report(7)" gives
 * "Report(8)".
 */
using System;
using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.Core
{
	/// <summary>
	/// Строит новое имя из существующего.
	/// </summary>
	public class SequenceNameGenerator
	{
		/// <summary>
		/// Суффикс порядковых имён.
		/// </summary>
		public const string SequenceNameSuffix = @".*\((?<suffix>\d+)\)$";

		/// <summary>
		/// Получить новое имя из указанного.
		/// </summary>
		/// <param name="source">Исходное имя.</param>
		/// <returns>Новое имя.</returns>
		public string GetNewName(string source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}

			var suffix = GetSuffix(source);
			var newSuffix = GetNewSuffix(suffix);
			return GetNextNewName(source, suffix, newSuffix, 50);
		}

		private static string GetNextNewName(string source, string suffix, string newSuffix, int maxDivisionNameLength)
		{
			var nameWithoutSuffix = suffix.Length == 0
				? source
				: source.Remove(source.Length - suffix.Length - 2, suffix.Length + 2);

			var nextName = nameWithoutSuffix + newSuffix;
			if (nextName.Length > maxDivisionNameLength)
			{
				// The base is shortened and the suffix is kept: a 49-character base plus "(1)" is
				// 52, so 2 characters are cut from the base.
				var delta = nextName.Length - maxDivisionNameLength;
				var shortenedName = nameWithoutSuffix.Remove(nameWithoutSuffix.Length - delta, delta);
				nextName = shortenedName + newSuffix;
			}

			return nextName;
		}

		private static string GetNewSuffix(string suffix)
		{
			var number = string.IsNullOrWhiteSpace(suffix) ? 0 : ulong.Parse(suffix);
			if (number == ulong.MaxValue)
			{
				// At ulong.MaxValue a fresh "(1)" is appended instead of incrementing; the next
				// call then sees suffix 1 and yields "(18446744073709551615)(2)".
				return $"({suffix})(1)";
			}

			checked
			{
				number++;
			}

			return $"({number})";
		}

		private static string GetSuffix(string source)
		{
			// The greedy .* makes the match take the last parenthesised digits, and only when they
			// end the string.
			var regex = new Regex(SequenceNameSuffix);
			var match = regex.Match(source);
			if (match.Success)
			{
				return match.Groups["suffix"].Value;
			}

			return string.Empty;
		}
	}
}
