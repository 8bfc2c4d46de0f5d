/*
 * A plain holder of four settable integers: a user id, a link status id and two network ids, with
 * no behavior.
 */
namespace Lantevan.WinNcc.Edm {
    using Lantevan.WinNcc.Contracts;
    using System.Transactions;

    public class TemplateUserLinkInformation {
        public int UserId { get; set; }
        public int LinkStatusId { get; set; }
        public int NetworkId { get; set; }
        public int OwnUserNetworkId { get; set; }
    }
}
