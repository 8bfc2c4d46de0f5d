using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    /// <summary>
    /// Представляет класс для реализации фильтрации событий с помощью флажков.
    /// </summary>
    [Serializable]
    public partial class CheckBoxJournalFilterRowViewModel : BaseJournalFilterRowViewModel, ISerializable
    {
        private IList<CheckBoxJournalFilterRowViewModel> children;

        private bool isChecked;

        private bool isExpanded;

        private Tuple<object, string> item;

        private bool shouldChildrenChecked;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CheckBoxJournalFilterRowViewModel"/>,
        /// с передачей параметров, получаемых после десериализации экземпляра класса.
        /// </summary>
        /// <param name="info">Информация для десериализации.</param>
        /// <param name="ctxt">Контекст сериализации.</param>
        public CheckBoxJournalFilterRowViewModel(SerializationInfo info, StreamingContext ctxt)
        {
            this.PropertyName = (string)info.GetValue("PropertyName", typeof(string));
            this.PropertyType = (Type)info.GetValue("PropertyType", typeof(Type));
            this.Description = (string)info.GetValue("Description", typeof(string));
            this.Item = (Tuple<object, string>)info.GetValue("Item", typeof(Tuple<object, string>));
            this.Children = (IList<CheckBoxJournalFilterRowViewModel>)info.GetValue("Children", typeof(IList<CheckBoxJournalFilterRowViewModel>));
            this.IsExpanded = (bool)info.GetValue("IsExpanded", typeof(bool));
            // A restored group must not push its saved state down to children restored with their
            // own state, so the next IsChecked set skips the cascade once.
            if (this.Children != null)
            {
                this.shouldChildrenChecked = false;
            }

            // Set last, after Children and the skip flag, so restored children keep their saved
            // checks.
            this.IsChecked = (bool)info.GetValue("IsChecked", typeof(bool));
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CheckBoxJournalFilterRowViewModel"/>,
        /// с передачей типа дочерних событий, соответствующих выбранной группе событий.
        /// </summary>
        /// <param name="propertyName">Имя свойства модели метаданных событий, по которому проводится фильтрация записей журнала.</param>
        /// <param name="propertyValue">Значение свойства модели метаданных событий, по которому проводится фильтрация записей журнала.</param>
        public CheckBoxJournalFilterRowViewModel(string propertyName, AuditEventGroup propertyValue)
        {
            this.PropertyName = propertyName;
            this.PropertyType = typeof(AuditEventGroup);
            this.Item = new Tuple<object, string>(propertyValue, EnumHelper.GetResourceDescription(propertyValue));

            // A group row fills its children with one row for each event type of the group.
            this.Children = new Collection<CheckBoxJournalFilterRowViewModel>();
            var eventTypes = JournalHelper.GetAuditEventTypes(propertyValue);
            foreach (var type in eventTypes)
            {
                Children.Add(new CheckBoxJournalFilterRowViewModel(propertyName, type));
            }

            // Enabling the cascade before IsChecked checks the new group and all its children.
            this.shouldChildrenChecked = true;
            this.IsChecked = true;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CheckBoxJournalFilterRowViewModel"/>,
        /// с передачей типа события, соответствующего выбранной группе событий.
        /// </summary>
        /// <param name="propertyName">Имя свойства модели метаданных событий, по которому проводится фильтрация записей журнала.</param>
        /// <param name="propertyValue">Значение свойства модели метаданных событий, по которому проводится фильтрация записей журнала.</param>
        public CheckBoxJournalFilterRowViewModel(string propertyName, AuditEventType propertyValue)
        {
            // An event-type row has no children, so Children stays null.
            this.PropertyName = propertyName;
            this.PropertyType = typeof(AuditEventType);
            this.Item = new Tuple<object, string>(propertyValue, EnumHelper.GetResourceDescription(propertyValue));
        }

        /// <summary>
        /// Возвращает или задаёт дочерние группы или события, соответствующие выбранной группе событий.
        /// </summary>
        public IList<CheckBoxJournalFilterRowViewModel> Children
        {
            get
            {
                return this.children;
            }

            set
            {
                this.children = value;
                Notify("Children");
            }
        }

        /// <summary>
        /// Возвращает или задаёт признак выбора текущей группы событий.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                // Every set, even to the same value, cascades to children and raises the
                // notification.
                this.isChecked = value;
                this.CheckChildren();
                Notify("IsChecked");
            }
        }

        /// <summary>
        /// Возвращает или задаёт модель представления группы событий.
        /// </summary>
        public Tuple<object, string> Item
        {
            get
            {
                return this.item;
            }

            set
            {
                this.item = value;
                Notify("Item");
            }
        }

        /// <summary>
        /// Checks the row and its children, through the cascade, and collapses it.
        /// </summary>
        /// <summary>
        /// Получить значение фильтра: отмеченные типы событий группы или тип события строки, если она отмечена.
        /// </summary>
        public override BaseMetadata GetPropertyValue()
        {
            var rows = this.Children ?? new[] { this };
            return new AuditEventTypesMetadata { Value = rows.Where(x => x.IsChecked).Select(x => (AuditEventType)x.Item.Item1).ToArray() };
        }

        public override void Reset()
        {
            this.IsChecked = true;
            this.IsExpanded = false;
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IsChecked", this.IsChecked);
            info.AddValue("Children", this.Children);
            info.AddValue("Item", this.Item);
            info.AddValue("IsExpanded", this.IsExpanded);
            // The base call adds PropertyName, PropertyType and Description to the same info.
            this.GetObjectData(info, context);
        }

        private void CheckChildren()
        {
            // The cascade copies this row's state to every non-null child, and on through their
            // children.
            if (this.shouldChildrenChecked)
            {
                if (this.Children != null)
                {
                    foreach (CheckBoxJournalFilterRowViewModel child in this.Children.Where(x => x != null))
                    {
                        child.IsChecked = this.isChecked;                        
                    }
                }
            }
            else
            {
                // A skipped cascade turns the flag back on, so only one set is left out.
                this.shouldChildrenChecked = true;                    
            }
        }
    }
}
