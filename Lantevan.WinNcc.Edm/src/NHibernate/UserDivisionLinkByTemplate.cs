/*
 * Pairs a Division with its link status and an own-network flag, as plain settable properties.
 */
namespace Lantevan.WinNcc.Edm.NHibernate
{
    using Lantevan.WinNcc.Contracts.Enumerations;

    public class UserDivisionLinkByTemplate
    {
        public Division Division { get; set; }

        public LinkStatus LinkStatus { get; set; }

        public bool IsOwnNetwork { get; set; }
    }
}
