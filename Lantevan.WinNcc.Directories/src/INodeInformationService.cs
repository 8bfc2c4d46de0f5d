using System.Collections.Generic;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Интерфейс сервис ключевой информации.
    /// </summary>
    public interface INodeInformationService
    {
        /// <summary>
        /// Получает ключевую информацию для узла.
        /// </summary>
        /// <param name="node">Узел.</param>
        /// <param name="keyInformationType">Тип ключевой информации.</param>
        List<KeyInfoPack> GetKeyInformationForNode(NetworkNode node, KeyInformationType keyInformationType);

        /// <summary>
        /// Сохраняет общие словари.
        /// </summary>
        /// <param name="newCommonDictionaries">Словари.</param>
        /// <param name="repository">Хранилище.</param>
        bool SaveCommonDictionaries(List<AafRecord> newCommonDictionaries, IEntityRepository repository);

        /// <summary>
        /// Сохраняет словари для узла.
        /// </summary>
        /// <param name="node">Узел-владелец словарей.</param>
        /// <param name="records">Словари.</param>
        /// <param name="repository">Хранилище.</param>
        void SaveDictionariesForNode(NetworkNode node, IEnumerable<AafRecord> records, IEntityRepository repository);

        /// <summary>
        /// Получает информацию о ключах для пользователя в виде сета обновлени файлов.
        /// </summary>
        /// <param name="user">Пользователь.</param>
        /// <param name="keyDisk">Ключевой диск.</param>
        Dictionary<string, byte[]> GetKeyInformationForUser(User user, byte[] keyDisk);
    }
}
