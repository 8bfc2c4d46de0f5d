/*
 * Presents a DNS segment as a row in an object list and is registered as the default list view for
 * the DnsSegment domain type. The description and name columns read and write straight through to
 * the DnsSegmentDto held in the model context, so edits made in the grid change that DTO directly.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [DefaultViewForType(ModelType = DomainModel.DnsSegment)]
    public class DnsSegmentInListViewModel : ItemInListViewModel
    {
        public DnsSegmentInListViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        public DnsSegmentInListViewModel(IModelContext<BaseDto> context) : base(context)
        {
        }

        /// <summary>
        /// Both column properties go through this cast, so the context value must be a
        /// DnsSegmentDto.
        /// </summary>
        private DnsSegmentDto DnsSegmentDto
        {
            get
            {
                return Context.Value as DnsSegmentDto;
            }
        }


        [Column(
            "Description",
            CanFilter = false,
            CanChangeVisibility = true,
            DisplayIndex = 2,
            IsVisible = true)]
        public string ObjectDescription
        {
            get { return DnsSegmentDto.Description; }
            set { DnsSegmentDto.Description = value; }
        }

        /// <summary>
        /// Name is the first column, is filterable, cannot be hidden, and maps to the Name field
        /// for filtering.
        /// </summary>
        [Column(
            "name",
            CanFilter = true,
            CanChangeVisibility = false,
            DisplayIndex = 1,
            IsVisible = true,
            MappedColumnName = "Name",
            TemplateName = "DnsSegmentNameTemplate")]
        public string ObjectName
        {
            get { return DnsSegmentDto.Name; }
            set { DnsSegmentDto.Name = value; }
        }
    }
}
