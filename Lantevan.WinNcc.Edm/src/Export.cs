using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The entity represents information about network with internal export status
    /// that should be saved independently.
    /// The entity has the same primary key as Network.
    /// </summary>
    public class Export : DomainObject, INccEntity2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// The status is kept as an int and cast on every access, so an undefined stored number is
        /// returned as an out-of-range enum value.
        /// </summary>
        private int exportStatus;

        /// <summary>
        /// Initializes a new instance of the Export class.
        /// </summary>
        internal Export()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Gets the corresponding network.
        /// </summary>
        public virtual Network Network { get; protected set; }

        /// <summary>
        /// Gets or sets the export status of the Network.
        /// </summary>
        public virtual ExportStatus ExportStatus
        {
            get
            {
                return (ExportStatus)this.exportStatus;
            }

            set
            {
                this.exportStatus = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the date that export file was created in.
        /// This field equals the date of exporting DB changes into the export file (envelope).
        /// </summary>
        public virtual DateTime ChangeStatusDate { get; set; }

        /// <summary>
        /// Gets or sets the content of export file.
        /// </summary>
        public virtual byte[] Content { get; set; }

        /// <summary>
        /// Gets or sets the name of saved file.
        /// </summary>
        public virtual string FileName { get; set; }

        /// <summary>
        /// Gets or sets name of envelope.
        /// </summary>
        public virtual string EnvelopeName { get; set; }

        /// <inheritdoc cref="INccEntity2.EntityStateEntry"/>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Sets the reference the network.
        /// </summary>
        /// <param name="trustedNetwork">Network to set.</param>
        public virtual void SetNetwork(Network trustedNetwork)
        {
            // Exports exist only for other networks; calling this with the own network throws.
            if (trustedNetwork.IsOwnNetwork)
            {
                throw new BusinessRuleException(Resources.ExportCannotBeCreatedForOwnNetwork);
            }

            // The network can be set only once; a second call throws even when the same network is
            // passed.
            if (this.Network != null)
            {
                throw new BusinessRuleException(Resources.NetworkCannotBeChangedForCurrentExport);
            }

            this.Network = trustedNetwork;
            // The Export shares its primary key with its Network, so the Id is copied, and the
            // Network is pointed back at this Export.
            this.Id = this.Network.Id;

            this.Network.Export = this;
        }

        /// <summary>
        /// Sets the new export status.
        /// </summary>
        /// <param name="newStatus">The new export status.</param>
        public virtual void SetExportStatus(ExportStatus newStatus)
        {
            // Transitions not allowed by ExportStatusHelper throw, and the status and date are
            // left unchanged.
            if (!ExportStatusHelper.ValidateChange(this.ExportStatus, newStatus))
            {
                throw new BusinessRuleException(string.Format(Resources.InvalidExportStatusTransitition, this.ExportStatus, newStatus));
            }

            this.ExportStatus = newStatus;
            // Uses local time, not UTC, so comparing this date with dates from other machines
            // depends on their time zones.
            this.ChangeStatusDate = DateTime.Now;
        }

        /// <inheritdoc cref="IEntityWithComplexRemovalLogic2.Delete" />
        public virtual void Delete(IEntityRepository repository)
        {
            // Only clears the back-reference on the Network; deleting the Export row is left to
            // the caller.
            this.Network.Export = null;
        }
    }
}
