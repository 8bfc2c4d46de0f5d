/*
 * Supplies the user-defined terminal parameters to a paged data source. It reads them through a
 * delegate on every call, so each load reflects the settings object current at that moment.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
	/// Загрузчик терминальных параметров
	/// </summary>
	public class TerminalParametersLoader : DataLoader<TerminalParameter>
    {
        #region Private fields

        private readonly Func<TerminalSettingsBase> getSettingsDelegate;

        #endregion Private fields

        #region Constructors

        public TerminalParametersLoader(Func<TerminalSettingsBase> getSettingsDelegate)
        {
            this.getSettingsDelegate = getSettingsDelegate;
        }

        #endregion Constructors

        #region Public methods

        public override IEnumerable<TerminalParameter> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // The whole list is served as page 0. Any later page returns null, which ends paging,
            // and pageSize is ignored.
            if (pageNumber > 0)
            {
                return null;
            }

            return this.getSettingsDelegate().UserParameters;
        }

        #endregion Public methods
    }
}
