using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Фабрика контекстов Dto-объектов.
    /// </summary>
    /// <remarks>
    /// Для каждого объекта (тип, идентификатор) хранится один общий контекст, который обновляется
    /// по событиям сервера. Контексты-копии содержат копию объекта для редактирования и обновляются
    /// только <see cref="DtoContextUpdater"/> как временные.
    /// </remarks>
    public static class ContextFactory
    {
        private static readonly object SyncRoot = new object();

        private static readonly Dictionary<Tuple<DomainModel, int>, WeakReference<DtoContext>> Contexts =
            new Dictionary<Tuple<DomainModel, int>, WeakReference<DtoContext>>();

        private static readonly List<WeakReference<DtoContext>> TempContexts = new List<WeakReference<DtoContext>>();

        /// <summary>
        /// Возвращает общий контекст объекта, создавая его при первом обращении.
        /// </summary>
        /// <param name="dto">Объект; для null и несохранённого объекта создаётся отдельный контекст.</param>
        /// <returns>Контекст объекта.</returns>
        public static DtoContext GetContextForDto(BaseDto dto)
        {
            if (dto == null || dto.Id <= 0)
            {
                return CreateContext(dto);
            }

            var key = Tuple.Create(dto.DomainType, dto.Id);
            lock (SyncRoot)
            {
                DtoContext context;
                WeakReference<DtoContext> reference;
                if (Contexts.TryGetValue(key, out reference) && reference.TryGetTarget(out context))
                {
                    return context;
                }

                context = CreateContext(dto);
                Contexts[key] = new WeakReference<DtoContext>(context);
                return context;
            }
        }

        /// <summary>
        /// Возвращает общий контекст объекта по идентификатору, загружая объект с сервера, если контекста нет.
        /// </summary>
        /// <param name="id">Идентификатор объекта.</param>
        /// <param name="type">Тип (или набор типов) объекта.</param>
        /// <returns>Контекст объекта.</returns>
        public static DtoContext GetContext(int id, DomainModel type)
        {
            lock (SyncRoot)
            {
                foreach (var pair in Contexts.Where(x => x.Key.Item2 == id && (x.Key.Item1 & type) != 0))
                {
                    DtoContext context;
                    if (pair.Value.TryGetTarget(out context))
                    {
                        return context;
                    }
                }
            }

            var query = new QueryObject { TargetType = type, IsDeepLoad = true };
            query.Filters["Id"] = id;
            var dto = ModelsFactory.Container.Resolve<IClientService>().GetEntityObjectsByQuery(query).FirstOrDefault();
            return GetContextForDto(dto);
        }

        /// <summary>
        /// Создаёт контекст с копией объекта: изменения копии не затрагивают общий контекст.
        /// </summary>
        /// <param name="dto">Объект или null.</param>
        /// <returns>Контекст-копия.</returns>
        public static DtoContext GetCopyContext(BaseDto dto = null)
        {
            if (dto == null)
            {
                return CreateContext(null);
            }

            var knownTypes = new[] { dto.GetType() };
            var serializer = SerializerHelper.DataContractSerializer;
            var context = CreateContext(serializer.Deserialize<BaseDto>(serializer.Serialize(dto, knownTypes), knownTypes));
            lock (SyncRoot)
            {
                TempContexts.RemoveAll(x => !x.TryGetTarget(out _));
                TempContexts.Add(new WeakReference<DtoContext>(context));
            }

            return context;
        }

        /// <summary>
        /// Возвращает временные контексты (копии), содержащие тот же объект.
        /// </summary>
        /// <param name="dto">Объект.</param>
        /// <returns>Временные контексты объекта.</returns>
        public static IEnumerable<DtoContext> GetTempContextForDto(BaseDto dto)
        {
            lock (SyncRoot)
            {
                var result = new List<DtoContext>();
                foreach (var reference in TempContexts)
                {
                    DtoContext context;
                    if (reference.TryGetTarget(out context) && context.Value != null
                        && context.Value.DomainType == dto.DomainType && context.Value.Id == dto.Id)
                    {
                        result.Add(context);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Возвращает идентификаторы объектов данного типа, для которых загружен общий контекст.
        /// </summary>
        /// <param name="type">Тип объектов.</param>
        /// <returns>Идентификаторы.</returns>
        public static int[] GetLoadedContextIds(DomainModel type)
        {
            lock (SyncRoot)
            {
                DtoContext context;
                return Contexts.Where(x => (x.Key.Item1 & type) != 0 && x.Value.TryGetTarget(out context) && context.Value != null)
                    .Select(x => x.Key.Item2).ToArray();
            }
        }

        private static DtoContext CreateContext(BaseDto dto)
        {
            var context = new DtoContext();
            if (dto != null)
            {
                context.Value = dto;
            }

            return context;
        }
    }
}
