/*
 * Makes a ComboBox editable and lets a maximum input length be set either through the MaxLength
 * property or as an attached property on any ComboBox. A change of the value reaches
 * OnMaxLengthChanged, which finds the text box in the control's template and copies the length to
 * TextBox.MaxLength.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    /// <summary>
    /// Расширение <see cref="ComboBox"/>. Добавляет прикрепляемое свойство для определения максимального количества вводимых символов. 
    /// </summary>
    public class EditableComboBox : ComboBox
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="EditableComboBox"/>.
        /// </summary>
        public EditableComboBox()
        {
            // Editable mode supplies the text entry box that the MaxLength handler looks up.
            this.IsEditable = true;
        }

        /// <summary>
        /// Прикрепляемое свойство для определения максимального количества вводимых символов. 
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.RegisterAttached("MaxLength",
            typeof(Int32), typeof(EditableComboBox), new PropertyMetadata(OnMaxLengthChanged));

        /// <summary>
        /// Uses the same dependency property as the attached form, so both ways of setting it run
        /// the same change handler.
        /// </summary>
        public int MaxLength
        {
            get { return (Int32)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// Обработчик изменения значений максимального количества вводимых символов. 
        /// </summary>
        /// <param name="obj">Комбо-бокс. </param>
        /// <param name="e">Параметры обработки события. </param>
        private static void OnMaxLengthChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The cast to ComboBox, not EditableComboBox, lets the attached property work on plain
            // combo boxes too.
            var comboBox = obj as ComboBox;
            if (comboBox == null)
            {
                return;
            }

            // The lookup is queued on the dispatcher, not run at once, so it happens after the
            // current work, when the template's visual children may exist.
            comboBox.Dispatcher.BeginInvoke((Action)(() =>
                                                         {
                                                             // If the template has no children yet, or the part
                                                             // is not found, nothing is set and the handler does
                                                             // not try again.
                                                             if (VisualTreeHelper.GetChildrenCount(comboBox) > 0)
                                                             {
                                                                 var child =
                                                                     VisualTreeHelper.GetChild(comboBox, 0) as
                                                                     FrameworkElement;
                                                                 if (child != null)
                                                                 {
                                                                     // The editable text box is looked up by its template
                                                                     // part name inside the template root.
                                                                     var element =
                                                                         (TextBox)child.FindName("PART_EditableTextBox");

                                                                     if (element != null)
                                                                     {
                                                                         // The callback fires only on a change from the
                                                                         // default of 0, so explicitly setting 0 does nothing
                                                                         // here.
                                                                         element.SetValue(TextBox.MaxLengthProperty,
                                                                                          e.NewValue);
                                                                     }
                                                                 }
                                                             }
                                                         }));
        } 
    }
}
