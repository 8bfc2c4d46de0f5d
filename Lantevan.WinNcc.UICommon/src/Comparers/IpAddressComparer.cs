namespace Lantevan.WinNcc.UICommon.Comparers
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    /// <summary>Компаратор строк с IP-адресами: адреса сравниваются по значению, а не как текст.</summary>
    public class IpAddressComparer : IComparer<string>
    {
        /// <inheritdoc />
        public int Compare(string x, string y)
        {
            IPAddress left, right;
            var isLeftAddress = IPAddress.TryParse(x ?? string.Empty, out left);
            var isRightAddress = IPAddress.TryParse(y ?? string.Empty, out right);

            // Строки, не являющиеся адресом, располагаются после адресов и сравниваются как текст.
            if (!isLeftAddress || !isRightAddress)
            {
                // Two non-addresses compare case-insensitively by ordinal text, and a null string
                // sorts before any other text.
                return isLeftAddress != isRightAddress ? (isLeftAddress ? -1 : 1) : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
            }

            var leftBytes = left.GetAddressBytes();
            var rightBytes = right.GetAddressBytes();
            if (leftBytes.Length != rightBytes.Length)
            {
                // A 4-byte IPv4 address sorts before a 16-byte IPv6 address.
                return leftBytes.Length.CompareTo(rightBytes.Length);
            }

            for (var i = 0; i < leftBytes.Length; i++)
            {
                if (leftBytes[i] != rightBytes[i])
                {
                    return leftBytes[i].CompareTo(rightBytes[i]);
                }
            }

            return 0;
        }
    }
}
