/*
 * Marks builder classes with the node types they serve, combined with |, and optionally one
 * firewall type, which stays null when the parameterless constructor is used.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// AllowMultiple lets one class carry several registrations; Inherited=false keeps them off
    /// subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class IpLirBuilderAttribute : Attribute
    {
        public IpLirBuilderAttribute()
        {
            FirewallType = null;
        }

        public IpLirBuilderAttribute(FirewallType firewallType)
        {
            FirewallType = firewallType;
        }

        public FirewallType? FirewallType { get; private set; }

        public DomainModel NodeType { get; set; }
    }
}
