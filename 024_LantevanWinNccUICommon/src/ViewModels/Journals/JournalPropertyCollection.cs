using System.Collections.ObjectModel;
using Lantevan.WinNcc.ModelContracts.Common;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Коллекция свойств журнала
    /// </summary>
    public class JournalPropertyCollection : ObservableCollection<JournalRowDtoProxy>
    {
    }
}
