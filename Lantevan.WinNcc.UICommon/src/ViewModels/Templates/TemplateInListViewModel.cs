/*
 * Presents a template container as one list row. Each property reads from the base class's
 * DtoProxy, and the Column attributes set which properties become columns, their order and whether
 * users may hide them.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
   [DefaultViewForType(ModelType = DomainModel.TemplateContainer)]
    public class TemplateInListViewModel : ItemInListViewModel
    {
        public TemplateInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        [Column("status",
            IsVisible = true,
            CanChangeVisibility = true,
            ShowInContextMenu = true,
            DisplayIndex = 2,
            TemplateName = "TemplateStatus")]
        public bool IsValid
        {
            get { return DtoProxy.IsValid; }
        }

        [Column("templateNodeType",
            IsVisible = true,
            CanChangeVisibility = true,
            ShowInContextMenu = true,
            DisplayIndex = 1)]
        public string NodeType
        {
            // Casts the DTO's node type to TemplateNodeType so the cell shows that enum value's
            // resource description, not the raw value.
            get { return EnumHelper.GetResourceDescription((TemplateNodeType) DtoProxy.NodeType); }
        }

        [Column("Description",
            IsVisible = false,
            CanChangeVisibility = true,
            ShowInContextMenu = true,
            DisplayIndex = 3)]
        public string TemplateDescription
        {
            get { return DtoProxy.Description; }
            set
            {
                DtoProxy.Description = value;
                // Notifies under this property's name so a bound column refreshes after the DTO
                // changes.
                Notify("TemplateDescription");
            }
        }

        /// <summary>
        /// Has no Column attribute, so it is not offered as a list column.
        /// </summary>
        public int TemplateId
        {
            get { return DtoProxy.Id; }
        }

        /// <summary>
        /// Shown first and cannot be hidden. The list is filterable and sorts ascending by this
        /// column, mapped to Name.
        /// </summary>
        [Column("name",
            TemplateName = "TemplateContainerNameTemplate",
            IsVisible = true,
            CanChangeVisibility = false,
            ShowInContextMenu = true,
            DisplayIndex = 0,
            CanFilter = true,
            MappedColumnName = "Name",
            SortDirection = ColumnSortDirection.Ascending)]
        public string TemplateName
        {
            get { return DtoProxy.Name; }
        }
    }
}
