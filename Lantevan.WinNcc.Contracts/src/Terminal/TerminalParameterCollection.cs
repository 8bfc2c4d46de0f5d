using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Коллекция параметров профиля подключения
    /// </summary>
    public class TerminalParameterCollection : List<TerminalParameter>
    {
    }
}
