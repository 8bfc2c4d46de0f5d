using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow
{
    using Lantevan.WinNcc.Edm.Entities;

    /// <summary>
    ///     Кэш сетевого узла с нкц
    /// </summary>
    public class NccNodeCache
    {
        /// <summary>
        /// Null means not loaded yet; GetNccAddress reloads only in that state.
        /// </summary>
        private string nccAddress;

        /// <summary>
        ///     Очистить кэш
        /// </summary>
        public void Clear()
        {
            // Sets an empty string, not null, so GetNccAddress keeps returning the empty value
            // until Refresh is called.
            nccAddress = string.Empty;
        }

        /// <summary>
        ///     Вернуть адрес сетевого узла с нкц
        /// </summary>
        /// <returns>Адрес сетевого узла с нкц.</returns>
        public string GetNccAddress()
        {
            if (nccAddress == null)
                RefreshOwnNetworkNccAddress();
            return nccAddress;
        }

        /// <summary>
        ///     Обновить кэш
        /// </summary>
        public void Refresh()
        {
            RefreshOwnNetworkNccAddress();
        }

        /// <summary>
        ///     Обновить адрес сетевого узла с нкц
        /// </summary>
        private void RefreshOwnNetworkNccAddress()
        {
            // Uses a repository without events, so reading the address raises no domain events.
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                nccAddress = repository.GetNetworAddressOfNccInOwnNetwork();             
            }
        }
    }
}
