using System.Security.Cryptography;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System.Text;

namespace Lantevan.WinNcc.Client
{
    /// <summary>
    /// Кэш для объектов на клиенте.
    /// </summary>
    internal class LowCacheManager
    {
        /// <summary>
        /// Cache name looked up in the Enterprise Library configuration; it must match a configured
        /// cache manager.
        /// </summary>
        private const string Name = "LowCacheManager";

        /// <summary>
        /// Внутренний кэш
        /// </summary>
        private readonly ICacheManager innerCache;

        /// <summary>
        /// Генератор хэшей
        /// </summary>
        private readonly SHA256CryptoServiceProvider shaProvider = new SHA256CryptoServiceProvider();

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public LowCacheManager()
        {
            innerCache = CacheFactory.GetCacheManager(Name);
        }

        /// <summary>
        /// Добавить объект в кэш
        /// </summary>
        /// <param name="objectCompositeId">Комбинированный идентификатор объекта</param>
        /// <param name="objectData">Объект</param>
        public void Add(EntityObjectCompositeIdentifier objectCompositeId, BaseDto objectData)
        {
            // Added with no expiration or priority arguments, so the library's defaults apply;
            // adding an existing key replaces the previous entry.
            innerCache.Add(GetSha(objectCompositeId.HashCode), objectData);
        }

        /// <summary>
        /// Проверить наличие объекта в кэше
        /// </summary>
        /// <param name="objectCompositeId">Комбинированный идентификатор объекта</param>
        /// <returns>Есть ли объект в кэше</returns>
        public bool Contains(EntityObjectCompositeIdentifier objectCompositeId)
        {
            return innerCache.Contains(GetSha(objectCompositeId.HashCode));
        }

        /// <summary>
        /// Очистить кэш
        /// </summary>
        public void Flush()
        {
            innerCache.Flush();
        }

        /// <summary>
        /// Получить объект из кэша. Предварительно необходимо проверить присутствует ли он в кэше
        /// </summary>
        /// <param name="objectCompositeId">Комбинированный идентификатор объекта</param>
        /// <returns>Запрошенный объект</returns>
        public BaseDto GetData(EntityObjectCompositeIdentifier objectCompositeId)
        {
            // Returns null when the key is absent or the stored value is not a BaseDto, so callers
            // check Contains first.
            return innerCache.GetData(GetSha(objectCompositeId.HashCode)) as BaseDto;
        }

        /// <summary>
        /// Удалить объект из кэша
        /// </summary>
        /// <param name="objectCompositeId">Комбинированный идентификатор объекта</param>
        public void Remove(EntityObjectCompositeIdentifier objectCompositeId)
        {
            innerCache.Remove(GetSha(objectCompositeId.HashCode));
        }

        /// <summary>
        /// Hex of the SHA-256 digest of the UTF-8 string: always 64 lowercase characters, two per
        /// byte for 32 bytes.
        /// </summary>
        private string GetSha(string value)
        {
            var dataBytes = this.shaProvider.ComputeHash(Encoding.UTF8.GetBytes(value));
            // The capacity is the byte count, which is half the final length, so the builder grows
            // once.
            StringBuilder result = new StringBuilder(dataBytes.Length);
            for (int i = 0; i < dataBytes.Length; i++)
            {
                result.Append(dataBytes[i].ToString("x2"));
            }

            return result.ToString();
        }
    }
}
