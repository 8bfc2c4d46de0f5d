using System;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Represents dns name of the NetworkNode.
    /// </summary>
    public class DnsName : DomainObject<DnsName>, INccEntity2
    {
        private NetworkNode networkNode;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public DnsName()
        {
            // Every instance gets its own state entry, so change tracking works for objects built
            // by the persistence layer as well as by code.
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// The constructor with NetworkNode.
        /// </summary>
        /// <param name="networkNode">The value of the NetworkNode property.</param>
        internal DnsName(NetworkNode networkNode) : this()
        {
            this.NetworkNode = networkNode;
        }

        /// <inheritdoc cref="INccEntity2.EntityStateEntry"/>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Gets or sets the reference to the NetworkNode.
        /// </summary>
        public virtual NetworkNode NetworkNode
        {
            get { return this.networkNode; }
            set
            {
                if (value == null)
                {
                    // A DnsName cannot exist without a node; a null node is rejected here and also
                    // through the internal constructor.
                    throw new BusinessRuleException(Resources.CoordinatorCannotBeNullExceptionMessage);
                }

                this.networkNode = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the DnsName.
        /// </summary>
        public virtual string Value { get; set; }

        /// <summary>
        /// Sets the value of the DnsName property.
        /// </summary>
        /// <param name="dnsName">The new value of the DnsName property.</param>
        public virtual void SetDnsName(string dnsName)
        {
            // Null or empty input throws ArgumentException, while a non-empty but invalid name
            // throws BusinessRuleException, so callers can tell the two apart.
            if (string.IsNullOrEmpty(dnsName))
            {
                throw new ArgumentException(Resources.ObjectNameCannotBeNullOrEmptyExceptionMessage);
            }

            // Accepts at most 255 characters in addition to the validator's format check; a
            // 256-character name is rejected even if its format is valid.
            if (DnsNameValidator.Validate(dnsName) && dnsName.Length <= 255)
            {
                this.Value = dnsName;
            }
            else
            {
                throw new BusinessRuleException(string.Format(Resources.WrongDnsName, dnsName));
            }
        }
    }
}
