/*
 * Models a link between two network endpoints given as identifier strings, each split into a
 * network number and an inner identifier. The constructor sorts the two identifiers into an "own"
 * side and a "trusted" side by comparing the network number of the first identifier with the
 * caller's own network number. Equality and hashing use only the four integer parts, not the
 * identifier strings.
 */
using Lantevan.WinNcc.Core;
using System;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    internal class LinksContainer : IEquatable<LinksContainer>
    {
        /// <summary>
        /// Leaves every property at its default: null strings and zero integers.
        /// </summary>
        public LinksContainer()
        {

        }

        /// <summary>
        /// If identifier1's network number is not ownNetworkNumber, identifier2 is taken as the own
        /// side without being checked against ownNetworkNumber.
        /// </summary>
        public LinksContainer(string identifier1, string identifier2, int ownNetworkNumber)
            : this()
        {
            // Judging by the assignments, the field read at arguments 0, 4 is the network number
            // and the field at 4, 4 is the inner identifier.
            var networkNumber1 = DosNccFieldParser.ConvertToInteger(identifier1, 0, 4, true);
            if (networkNumber1 == ownNetworkNumber)
            {
                OwnNetworkNumber = networkNumber1;
                OwnInnerIdentifier = DosNccFieldParser.ConvertToInteger(identifier1, 4, 4, true);
                OwnIdentifier = identifier1;
                TrustedNetworkNumber = DosNccFieldParser.ConvertToInteger(identifier2, 0, 4, true);
                TrustedInnerIdentifier = DosNccFieldParser.ConvertToInteger(identifier2, 4, 4, true);
                TrustedIdentifier = identifier2;
            }
            else
            {
                TrustedNetworkNumber = networkNumber1;
                TrustedInnerIdentifier = DosNccFieldParser.ConvertToInteger(identifier1, 4, 4, true);
                TrustedIdentifier = identifier1;
                OwnNetworkNumber = DosNccFieldParser.ConvertToInteger(identifier2, 0, 4, true);
                OwnInnerIdentifier = DosNccFieldParser.ConvertToInteger(identifier2, 4, 4, true);
                OwnIdentifier = identifier2;
            }
        }

        public string OwnIdentifier { get; private set; }
        public int OwnInnerIdentifier { get; private set; }
        public int OwnNetworkNumber { get; private set; }
        public string TrustedIdentifier { get; private set; }
        public int TrustedInnerIdentifier { get; private set; }
        public int TrustedNetworkNumber { get; private set; }

        public bool Equals(LinksContainer other)
        {
            // The identifier strings are not compared, so two containers built from differently
            // formatted strings with the same parsed numbers are equal.
            return (OwnNetworkNumber == other.OwnNetworkNumber &&
                    OwnInnerIdentifier == other.OwnInnerIdentifier &&
                    TrustedNetworkNumber == other.TrustedNetworkNumber &&
                    TrustedInnerIdentifier == other.TrustedInnerIdentifier);
        }

        public override string ToString()
        {
            return string.Format("OwnIdentifier: {0}, OwnInnerIdentifier: {1}, OwnNetworkNumber: {2}, TrustedIdentifier: {3}, TrustedInnerIdentifier: {4}, TrustedNetworkNumber: {5}",
                                 OwnIdentifier, OwnInnerIdentifier, OwnNetworkNumber, TrustedIdentifier, TrustedInnerIdentifier, TrustedNetworkNumber);
        }

        public override bool Equals(object obj)
        {
            return (obj is LinksContainer) && this.Equals((LinksContainer)obj);
        }

        public override int GetHashCode()
        {
            // Example: own 1 and 2 give 0x10002, trusted 3 and 4 give 0x30004, and XOR yields
            // 0x20006, which is 131078. Because XOR is symmetric, swapping the own and trusted
            // sides gives the same hash. Equals uses these same four fields, so equal objects hash
            // equally.
            return (OwnNetworkNumber << 16 | OwnInnerIdentifier) ^ (TrustedNetworkNumber << 16 | TrustedInnerIdentifier);
        }
    }
}
