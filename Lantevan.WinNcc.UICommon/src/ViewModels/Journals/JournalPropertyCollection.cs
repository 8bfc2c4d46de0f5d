using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Коллекция свойств журнала
    /// </summary>
    public class JournalPropertyCollection : ObservableCollection<JournalRowDtoProxy>
    {
    }
}
