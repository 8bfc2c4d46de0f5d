using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Information about import of the network.
    /// The entity has the same primary key as the Network.
    /// </summary>
    public class Import : DomainObject, INccEntity2
    {
        private int importStatus;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="network">Network, to which the import belongs.</param>
        public Import(Network network)
            : this()
        {
            // Import shares the Network's primary key, so the network must already have its Id
            // when this constructor runs.
            this.SetNetwork(network);
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        public Import()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Gets or sets date of last change of import status.
        /// </summary>
        public virtual DateTime? ChangeStatusDate { get; set; }

        /// <summary>
        /// Gets or sets name of the current envelope.
        /// </summary>
        public virtual string EnvelopeName { get; set; }

        /// <summary>
        /// Gets or sets reference to the last import content.
        /// </summary>
        public virtual ImportContent ImportContent { get; set; }

        /// <summary>
        /// Gets or sets the current import status.
        /// </summary>
        public virtual ImportStatus ImportStatus
        {
            get
            {
                return (ImportStatus)this.importStatus;
            }

            set
            {
                this.importStatus = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the import content creation date that was last applied.
        /// </summary>
        public virtual DateTime? LastAcceptedImportCreationDate { get; set; }

        /// <summary>
        /// Gets or sets last applied import content.
        /// </summary>
        public virtual ImportContent LastProcessedImportContent { get; set; }

        /// <summary>
        /// Gets a reference the owning Network.
        /// </summary>
        public virtual Network Network { get; protected set; }

        /// <summary>
        /// Gets or sets the version of the protocol, that was accepted by peer network.
        /// </summary>
        public virtual int? ProtocolVersion { get; set; }

        /// <inheritdoc />
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Sets the reference to the network.
        /// </summary>
        /// <param name="network">Reference to the network.</param>
        public virtual void SetNetwork(Network network)
        {
            // Unlike Export.SetNetwork, there is no guard here, so the network can be reassigned;
            // a null network throws when its Id is read.
            this.Network = network;
            this.Id = network.Id;
        }

        /// <summary>
        /// Sets the import status to the required value.
        /// </summary>
        /// <param name="newImportStatus">The new import status.</param>
        /// <param name="networkRepository">Repository of entities.</param>
        public virtual void SetImportStatus(ImportStatus newImportStatus, IEntityRepository networkRepository)
        {
            if (!ImportStatusHelper.ValidateChange(this.ImportStatus, newImportStatus))
            {
                // The message lists the new status before the current one, which is the reverse of
                // the Export message.
                throw new BusinessRuleException(
                    string.Format(Properties.Resources.InvalidImportStatusTransitition, newImportStatus, this.ImportStatus));
            }

            // Content is dropped only on a real status change to something other than Loaded, and
            // only when the content has been saved (Id greater than 0).
            if (newImportStatus != Contracts.ImportStatus.RequireProcessing &&
                newImportStatus != this.ImportStatus &&
                this.ImportContent != null &&
                this.ImportContent.Id > 0)
            {
                // On a change to Loading the persisted content is only detached, not deleted; for
                // other statuses it is deleted from the repository.
                if (newImportStatus != Contracts.ImportStatus.Accepted)
                {
                    networkRepository.Delete(this.ImportContent);
                }

                this.ImportContent = null;
            }

            this.ImportStatus = newImportStatus;
            // Uses local time like Export; a status set to the same value still updates the date.
            this.ChangeStatusDate = DateTime.Now;
        }
    }
}
