using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

using Microsoft.Practices.EnterpriseLibrary.Common.Utility;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Строка фильтра журнала с деревом чекбоксов. 
    /// </summary>
    [Serializable]
    public class TreeViewJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        /// <summary>
        /// Конструктор для десериализации
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public TreeViewJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
        {
            // The key names read here must match the ones written during serialization; Items is
            // written here, the other three are expected from the base GetObjectData.
            PropertyName = (string)info.GetValue("PropertyName", typeof(string));
            PropertyType = (Type)info.GetValue("PropertyType", typeof(Type));
            Description = (string)info.GetValue("Description", typeof(string));
            // Items comes back as whatever list type was serialized, so it can be fixed-size if an
            // array was stored.
            Items = (IList<CheckBoxJournalFilterRowViewModel>)info.GetValue("Items", typeof(IList<CheckBoxJournalFilterRowViewModel>));
        }

        /// <summary>
        /// Конструктор строки фильтра с деревом чекбоксов
        /// </summary>
        /// <param name="propertyName">Название свойства</param>
        /// <param name="auditEventGroups"> Группы событий журнала аудита</param>
        public TreeViewJournalFilterRowViewModel(string propertyName, IEnumerable<AuditEventGroup> auditEventGroups)
        {
            PropertyName = propertyName;
            PropertyType = typeof(AuditEventGroup);
            Items = new List<CheckBoxJournalFilterRowViewModel>();
            // Each group gets its own checkbox row, and the rows keep the order of
            // auditEventGroups; a null sequence throws here.
            foreach (var auditEventGroup in auditEventGroups)
            {
                Items.Add(new CheckBoxJournalFilterRowViewModel(propertyName, auditEventGroup));
            }
        }

        /// <summary>
        /// Элементы верхнего уровня
        /// <remarks>для дерева верхнего уровня списков, если вложенных тоже списков. Если строим дерево из одного уровня списков то это поле должно быть Null </remarks>
        /// </summary>
        public IList<CheckBoxJournalFilterRowViewModel> Items { get; set; }

        /// <summary>
        /// Получить значение фильтра
        /// </summary>
        /// <returns></returns>
        public override BaseMetadata GetPropertyValue()
        {
            var auditEventTypes = new List<AuditEventType>();
            // With no groups the filter yields null instead of an empty metadata value.
            if (Items.Any())
            {
                foreach (var typeGroup in Items)
                {
                    // ищем включенные типы событий
                    foreach (var checkedType in typeGroup.Children.Where(x => x.IsChecked))
                    {
                        // Only checked children of each group count, so a checked group whose
                        // children are unchecked adds nothing.
                        auditEventTypes.Add((AuditEventType)checkedType.Item.Item1);
                    }
                }
                // When groups exist but none of their children are checked, an empty array is
                // returned, not null.
                return new AuditEventTypesMetadata { Value = auditEventTypes.ToArray() };
            }
            return null;
        }

        /// <summary>
        /// Сбросить
        /// </summary>
        public override void Reset()
        {
            if (Items.Any())
            {
                foreach (var item in Items)
                {
                    item.Reset();
                }
            }
        }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Items is written before the base data so that both sets of keys end up in the same
            // SerializationInfo.
            info.AddValue("Items", Items);
            GetObjectData(info, context);
        }

        /// <summary>
        /// Объединяет (обновляет) строчки фильтрации на основании новой строчки фильтрации, добавляет новие, удаляет устаревшие
        /// </summary>
        /// <param name="newItem">Новая строчка фильтрации</param>
        public void Merge(TreeViewJournalFilterRowViewModel newItem)
        {
            if (newItem == null)
                return;

            // Adding comes before deleting, so a group present in newItem is never removed by the
            // delete pass.
            AddNewGroupsOrUpdate(newItem);
            DeleteOldGroups(newItem);
        }

        /// <summary>
        /// Удаляет устаревшие группы из фильтра
        /// </summary>
        /// <param name="newItem">Новая фильтрация</param>
        private void DeleteOldGroups(TreeViewJournalFilterRowViewModel newItem)
        {
            // The list is materialized with ToList so that Items is not changed while the query is
            // still running over it.
            var groupsToRemove =
                  Items.Where(i => !newItem.Items.Any(x => x.Item.Item1 == i.Item.Item1)).ToList();

            groupsToRemove.ForEach(i => Items.Remove(i));
        }

        /// <summary>
        /// Добавляет новые группы в фильтр, и обновляет состояние в случае если такая группа уже есть.
        /// </summary>
        /// <param name="newItem">Новая фильтрация</param>
        private void AddNewGroupsOrUpdate(TreeViewJournalFilterRowViewModel newItem)
        {
            foreach (var newGroup in newItem.Items)
            {
                // Groups are matched by Item.Item1; when a group is added here, the same instance
                // is also shared with newItem.
                if (!Items.Any(i => i.Item.Item1 == newGroup.Item.Item1))
                {
                    Items.Add(newGroup);
                }

                // After the add above, First always finds a match, even for a group that was just
                // appended.
                var currentGroup = Items.First(i => i.Item.Item1 == newGroup.Item.Item1);
                // Only the caption in Item2 is copied from the newer group, and the existing row
                // and its check state are kept.
                if (currentGroup.Item.Item2 != newGroup.Item.Item2)
                    currentGroup.Item = new Tuple<dynamic, string>(newGroup.Item.Item1, newGroup.Item.Item2);

                // When newGroup was just added it is the same object as currentGroup, so both
                // child passes do nothing.
                AddNewChildren(newGroup, currentGroup);
                DeleteOldChildren(currentGroup, newGroup);
            }
        }

        /// <summary>
        /// Удаляет устаревшие дочерние элименты из фильтра
        /// </summary>
        /// <param name="currentGroup">Элемент которого нужно обработать</param>
        /// <param name="newGroup">Используется как шаблон сравнения</param>
        private void DeleteOldChildren(CheckBoxJournalFilterRowViewModel currentGroup, CheckBoxJournalFilterRowViewModel newGroup)
        {
            // Children are matched by Item.Item1 only, so a child with the same key but a changed
            // caption stays as it was.
            var childrenToRemove = currentGroup.Children
                .Where(i => !newGroup.Children.Any(x => x.Item.Item1 == i.Item.Item1))
                .ToList();
            childrenToRemove.ForEach(i => currentGroup.Children.Remove(i));
        }

        /// <summary>
        /// Добавляет новые элименты в группу.
        /// </summary>
        /// <param name="newGroup"> Используется как шаблон сравнения</param>
        /// <param name="currentGroup">Элемент который нужно обработать</param>
        private void AddNewChildren(CheckBoxJournalFilterRowViewModel newGroup, CheckBoxJournalFilterRowViewModel currentGroup)
        {
            foreach (var child in newGroup.Children)
            {
                if (!currentGroup.Children.Any(i => i.Item.Item1 == child.Item.Item1))
                    currentGroup.Children.Add(child);
            }
        }
    }
}
