/*
 * List box that keeps at least one item selected once a selection exists: a change that leaves the
 * selection empty puts back an item that was just removed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.CustomControl
{
    public class UnselectableListBox : ListBox
    {
        static UnselectableListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UnselectableListBox), new FrameworkPropertyMetadata());
        }

        public UnselectableListBox()
        {
            SelectionChanged += (sender, args) =>
                                    {
                                        var listBox = (ListBox)sender;
                                        if (listBox.SelectedItems.Count == 0)
                                        {
                                            // Setting SelectedItem raises SelectionChanged again,
                                            // but with one item selected, so the handler does not
                                            // repeat.
                                            listBox.SelectedItem = args.RemovedItems[0];
                                        }
                                    };
        }
    }
}
