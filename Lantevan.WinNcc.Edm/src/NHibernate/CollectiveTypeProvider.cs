namespace Lantevan.WinNcc.Edm.NHibernate
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// Поставщик типов данных ОКС.
    /// </summary>
    public static class CollectiveTypeProvider
    {
        /// <summary>
        /// Объект синхронизации.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// максимальный ОТД - 0xFFFE.
        /// </summary>
        private static readonly int maxCollectiveTypeidentifier = 0xFFFE;

        /// <summary>
        /// Получение доступного ОТД.
        /// </summary>
        /// <param name="repository">Экземпляр предоставляющий данные.</param>
        /// <param name="network">Экземпляр владеющий данными ОТД.</param>
        /// <returns>Возвращает доступный ОТД в формате <see cref="Int32"/>.</returns>
        public static int? Get(IEntityRepository repository, Network network)
        {
            int? returnValue;
            // The lock makes the pool check and the taking of the next identifier one step, so two
            // callers in this process never get the same value; it does not guard other processes.
            lock (lockObject)
            {
                // Below 0xFFFE the network hands out its next identifier; at or above it, a
                // previously freed identifier is reused from the repository. Null means both
                // sources are exhausted.
                returnValue = PoolIsOver(network) ? GetFree(repository) : network.GetNextCollectiveTypeIdentifier();
            }

            return returnValue;
        }

        /// <summary>
        /// Получение удаленного ранее ОТД.
        /// </summary>
        /// <param name="repository">Экземпляр предоставляющий данные.</param>
        /// <returns>Возвращает удаленный ранее ОТД в формате <see cref="Int32"/>.</returns>
        private static int? GetFree(IEntityRepository repository)
        {
            var freeCollectiveType = repository.GetFreeCollectiveType();
            if (freeCollectiveType == null)
            {
                return null;
            }

            // The free record is deleted so the same identifier cannot be handed out twice; the
            // deletion takes effect only when the repository's session is flushed.
            repository.Delete(freeCollectiveType);

            return freeCollectiveType.CollectiveTypeIdentifier;
        }

        /// <summary>
        /// Проверка достигнут ли максимальный размер ОТД (0xFFFE).
        /// </summary>
        /// <param name="network">ЛВС.</param>
        /// <returns>Возвращает логическое значение.</returns>
        private static bool PoolIsOver(Network network)
        {
            // For example, a current identifier of 0xFFFE (65534) or more counts as an exhausted
            // pool.
            return network.GetCurrentCollectiveTypeIdentifier() >= maxCollectiveTypeidentifier;
        }
    }
}
