using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
    /// <summary>
    /// Объект кэша (статус связи).
    /// </summary>
    public struct LinkStatusDbCacheObject
    {
        /// <summary>
        /// True, если запись была взять для операции на изменение статуса.
        /// </summary>
        public bool IsUsed { get; set; }

        /// <summary>
        /// Статус.
        /// </summary>
        public LinkStatus LinkStatus { get; set; }     
    }
}
