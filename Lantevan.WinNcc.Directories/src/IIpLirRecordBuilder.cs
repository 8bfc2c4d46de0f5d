using System.Collections.Generic;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Построитель IPLIR-записей.
    /// </summary>
    public interface IIpLirRecordBuilder
    {
        /// <summary>
        /// Сгенерировать записи
        /// </summary>
        /// <param name="ownNode">Данные о своём узле сети</param>
        /// <param name="linkedNode">Данные о стыкуемом узле сети</param>
        /// <returns>Список IPLIR-записей</returns>
        List<IplirAdrRecord> GetRecords(NetworkNodeData ownNode, NetworkNodeData linkedNode);
    }
}
