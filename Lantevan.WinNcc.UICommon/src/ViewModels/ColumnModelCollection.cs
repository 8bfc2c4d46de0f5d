using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Коллекция колонок таблицы с доступом по имени колонки.
    /// Сохраняется в настройках представления (XAML).
    /// </summary>
    public class ColumnModelCollection : KeyedCollection<string, GridColumnModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Строка поиска по всем колонкам.
        /// </summary>
        private string filter = string.Empty;

        /// <summary>
        /// Текст, отображаемый поверх пустой таблицы.
        /// </summary>
        private string filterOverlayText;

        /// <summary>
        /// Происходит при изменении строки поиска.
        /// </summary>
        public event EventHandler<ColumnFilterEventArgs> OnFilterChanged;

        /// <summary>
        /// Происходит при изменении значений свойств.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Возвращает или задаёт строку поиска по всем колонкам.
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                if (filter != value)
                {
                    filter = value;
                    if (OnFilterChanged != null)
                    {
                        OnFilterChanged(this, new ColumnFilterEventArgs());
                    }

                    Notify("Filter");
                }
            }
        }

        /// <summary>
        /// Возвращает или задаёт текст, отображаемый поверх таблицы (оповещение выдаётся при каждой установке).
        /// </summary>
        public string FilterOverlayText
        {
            get
            {
                return filterOverlayText;
            }
            set
            {
                filterOverlayText = value;
                Notify("FilterOverlayText");
            }
        }

        /// <summary>
        /// Возвращает имя колонки как ключ.
        /// </summary>
        protected override string GetKeyForItem(GridColumnModel item)
        {
            return item.Name;
        }

        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
