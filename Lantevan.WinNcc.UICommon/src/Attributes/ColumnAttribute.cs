/*
 * Marks a property as a grid column and carries its display settings, with the header text
 * resolved from the UI resources when the attribute is constructed.
 */
namespace Lantevan.WinNcc.UICommon.Attributes
{
    using System;

    using Lantevan.WinNcc.ModelContracts.Enumerations;
    using Lantevan.WinNcc.UICommon.Properties;

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string displayNameResourceKey)
        {
            // ResourceManager.GetString returns null when the key is not found, so an unknown key
            // leaves the header empty.
            DisplayName = Resources.ResourceManager.GetString(displayNameResourceKey);

            // A column starts visible, user-hideable, listed in the context menu and unsorted;
            // CanFilter, DisplayIndex and the template and sort names keep their type defaults
            // (false, 0, null).
            CanChangeVisibility = true;
            IsVisible = true;
            ShowInContextMenu = true;
            SortDirection = ColumnSortDirection.None;
            MappedColumnName = string.Empty;
        }

        public bool CanChangeVisibility { get; set; }
        public bool CanFilter { get; set; }
        public bool DateTimeFormatRequired { get; set; }
        public int DisplayIndex { get; set; }
        public string DisplayName { get; private set; }
        public string FilterTemplate { get; set; }
        public bool IsVisible { get; set; }
        public string MappedColumnName { get; set; }
        public bool ShowInContextMenu { get; set; }
        public ColumnSortDirection SortDirection { get; set; }
        public string SortValuePropertyName { get; set; }
        public string TemplateName { get; set; }
    }
}
