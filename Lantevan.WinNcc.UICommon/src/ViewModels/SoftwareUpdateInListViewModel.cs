/*
 * Shows one software update record as a list row. Each settable property reads and writes the
 * wrapped DtoProxy and raises a change notification under the property's own name. The Column
 * attributes set the display order: program name first, then version, file name, and finally the
 * loading date. The program name is read-only and is derived lazily from the update type.
 */
#region

using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.UICommon.Attributes;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    [DefaultViewForType(ModelType = DomainModel.SoftwareUpdate)]
    public class SoftwareUpdateInListViewModel : ItemInListViewModel
    {
        public SoftwareUpdateInListViewModel(BaseDto model) : base(model)
        {
        }

        public SoftwareUpdateInListViewModel(IModelContext<BaseDto> context) : base(context)
        {
        }

        /// <summary>
        /// The user can show this column, but it starts hidden.
        /// </summary>
        [Column("FileLoadingDate", DisplayIndex = 3, IsVisible = false, CanChangeVisibility = true, DateTimeFormatRequired = true)]
        public DateTime? DateUpdated
        {
            get { return DtoProxy.DateUpdated; }
            set
            {
                DtoProxy.DateUpdated = value;
                Notify("DateUpdated");
            }
        }

        [Column("UpdateFileName", DisplayIndex = 2, CanChangeVisibility = false)]
        public string FileName
        {
            get { return DtoProxy.Name; }
            set
            {
                DtoProxy.Name = value;
                Notify("FileName");
            }
        }

        string programName;
        [Column("Software", CanFilter = true, DisplayIndex = 0, CanChangeVisibility = false,SortDirection= ModelContracts.Enumerations.ColumnSortDirection.Ascending)]
        public string ProgramName
        {
            get
            {
                // Once a non-blank description is resolved it stays cached in programName, so
                // later changes to DtoProxy.SoftwareUpdateType do not change the displayed name. A
                // blank or whitespace result is looked up again on every read.
                if (string.IsNullOrWhiteSpace(programName))
                    programName =
                        EnumHelper.GetResourceDescription((SoftwareUpdateType)DtoProxy.SoftwareUpdateType);
                return programName;
            }
        }

        [Column("UpdateVersion", IsVisible = true, DisplayIndex = 1, CanChangeVisibility = false)]
        public string Version
        {
            get { return DtoProxy.Version; }
            set
            {
                DtoProxy.Version = value;
                Notify("Version");
            }
        }
    }
}
