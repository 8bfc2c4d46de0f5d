using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    /// <summary>
    /// Поиск элементов в визуальном дереве.
    /// </summary>
    public static class VisualHelper
    {
        /// <summary>Ближайший предок элемента с типом T или null.</summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        /// <summary>Первый потомок элемента с типом T (поиск в глубину) или null.</summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (T child in FindVisualChildren<T>(parent))
            {
                return child;
            }

            return null;
        }

        /// <summary>Все потомки элемента с типом T в порядке обхода в глубину.</summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    yield return (T)child;
                }

                foreach (T descendant in FindVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
