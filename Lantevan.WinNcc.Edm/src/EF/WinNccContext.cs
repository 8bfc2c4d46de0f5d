using Lantevan.WinNcc.Edm.Journals;
using System.Data.Entity;
using System.Diagnostics.CodeAnalysis;

namespace Lantevan.WinNcc.Edm.EF
{
	public class WinNccContext
	{
		/// <summary>
		/// Основная версия DbModel
		/// </summary>
		private const int MajorEdmVersion = 218;
		/// <summary>
		/// Вспомогательная версия DbModel
		/// </summary>
		private const int MinorEdmVersion = 27;
	}
}
