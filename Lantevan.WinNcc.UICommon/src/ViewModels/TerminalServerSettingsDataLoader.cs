using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Загрузчик, отвечает за загрузку настрек сервера.
	/// </summary>
	public class TerminalServerSettingsDataLoader : DataLoader<TerminalServerSettings>
	{
		private readonly Func<TerminalWrapper> getWrapperDelegate;

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="TerminalServerSettingsDataLoader"/>.
		/// </summary>
		/// <param name="getWrapperDelegate">Метод для получения обертки которая содержит в себе настройки сервера.</param>
		public TerminalServerSettingsDataLoader(Func<TerminalWrapper> getWrapperDelegate)
		{
			this.getWrapperDelegate = getWrapperDelegate;
		}

		/// <summary>
		/// Загрузка настроек сервера.
		/// </summary>
		/// <param name="pageNumber">Номер страницы.</param>
		/// <param name="pageSize">Размер страниц.</param>
		/// <returns>Настойки сервера.</returns>
		public override IEnumerable<TerminalServerSettings> GetObjects(int pageNumber = 0, int pageSize = 0)
		{
			// All settings come back on the first page. Any later page returns null, which ends
			// paging, rather than repeating the list.
			if (pageNumber > 0)
			{
				return null;
			}

			// The wrapper is fetched on every load, so the list reflects its current
			// ServerSettings.
			return getWrapperDelegate().ServerSettings;
		}
	}
}
