using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Models
{
    /// <summary>
    /// Контекст мастера обновления программного обеспечения.
    /// </summary>
    public class SoftwareUpdateWizardContextDtoModel
    {
        /// <summary>
        /// Conctructor for SoftwareUpdateWizardContextDtoModel
        /// </summary>
        public SoftwareUpdateWizardContextDtoModel()
        {
            // Defaults to the local time at construction rather than UTC, so the value is already
            // in the past by the time the user confirms.
            SoftwareUpdateActivationDateTime = DateTime.Now;
        }

        /// <summary>
        /// Gets or sets the value indicating is computer restart needed after software update.
        /// </summary>
        public bool RestartWindowsAfterUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the network objects selected by user.
        /// </summary>
        public IEnumerable<NetworkObjectDto> SelectedNetworkObjects
        {
            // Null until assigned, because the constructor does not initialize it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the software update selected by user.
        /// </summary>
        public SoftwareUpdateDto SelectedSoftwareUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the software update activation time selected by user.
        /// </summary>
        public DateTime SoftwareUpdateActivationDateTime
        {
            get;
            set;
        }
    }
}
