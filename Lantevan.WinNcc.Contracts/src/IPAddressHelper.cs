using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lantevan.WinNcc.Contracts.Dto;
using System.Text;
using System.Collections;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Вспомогательный класс для работы с IP-адресами
    /// </summary>
    public static class IPAddressHelper
    {
        #region [ Static Methods ]

        /// <summary>
        /// Сравнить два IP-адреса
        /// </summary>
        /// <param name="leftIp">Первый IP-адрес</param>
        /// <param name="rightIp">Второй IP-адрес</param>
        /// <returns><c>true</c> если адреса равны, иначе <c>false</c></returns>
        public static bool AreEqual(string leftIp, string rightIp)
        {
            uint number1 = ConvertToNumber(leftIp);
            uint number2 = ConvertToNumber(rightIp);
            return number1 == number2;
        }

        /// <summary>
        /// Проверяет, пересекаются ли два диапазона (или совпадают ли два одиночных ip-адреса).
        /// </summary>
        /// <param name="firstIpLeft">Диапазон IP-адресов, содержащий левый ip-адрес диапазона</param>
        /// <param name="firstIpRight">Диапазон IP-адресов, содержащий правый ip-адрес диапазона</param>
        /// <param name="secondIpLeft">Диапазон IP-адресов, содержащий левый ip-адрес диапазона</param>
        /// <param name="secondIpRight">Диапазон IP-адресов, содержащий правый ip-адрес диапазона</param>
        /// <returns><c>true</c>, если в диапазонах есть пересечение</returns>
        public static bool Compare(string firstIpLeft, string firstIpRight, string secondIpLeft, string secondIpRight)
        {
            // A null right bound marks a single address; two ranges are checked for overlap.
            if (firstIpRight != null && secondIpRight != null)
            {
                return ExistsIntersectOfIPRanges(firstIpLeft, firstIpRight, secondIpLeft, secondIpRight);
            }

            // A range and a single address never match here, even if the address lies inside the
            // range; use IsIntersect for that.
            return firstIpRight == null && secondIpRight == null && AreEqual(firstIpLeft, secondIpLeft);
        }

        /// <summary>
        /// Убирает нули в начале каждого сегмента.
        /// </summary>
        /// <param name="ipAddressString"></param>
        /// <returns></returns>
        /// <remarks>Например: 11.010.100.000 => 11.10.100.0</remarks>
        public static string HandleIpAddressString(string ipAddressString)
        {
            // Expects exactly four segments: fewer throws IndexOutOfRangeException, extra ones are
            // kept untrimmed.
            string[] segments = ipAddressString.Split(new[] { '.' });
            for (int i = 0; i < 4; i++)
            {
                // Stripping leading zeros keeps IPAddress.Parse from reading "010" as octal; an
                // all-zero segment becomes empty and is restored to "0".
                segments[i] = segments[i].Trim().TrimStart(new[] { '0' });
                if (String.IsNullOrWhiteSpace(segments[i]))
                {
                    segments[i] = "0";
                }
            }

            return String.Join(".", segments);
        }

        /// <summary>
        /// Проверка, имеется ли пересечение ip-диапазонов
        /// </summary>
        /// <param name="firstIpLeft">Левый ip-адрес первого диапазона</param>
        /// <param name="firstIpRight">Правый ip-адрес первого диапазона</param>
        /// <param name="secondIpLeft">Левый ip-адрес второго диапазона</param>
        /// <param name="secondIpRight">Правый ip-адрес второго диапазона</param>
        /// <returns></returns>
        public static bool IsIntersect(string firstIpLeft, string firstIpRight, string secondIpLeft, string secondIpRight)
        {
            var firstLeft = firstIpLeft;
            // Unlike Compare, an empty or blank right bound turns the entry into a one-address
            // range, so a single address can overlap a range.
            var firstRight = String.IsNullOrWhiteSpace(firstIpRight) ? firstLeft : firstIpRight;

            var secondLeft = secondIpLeft;
            var secondRight = String.IsNullOrWhiteSpace(secondIpRight) ? secondLeft : secondIpRight;

            return ExistsIntersectOfIPRanges(firstLeft, firstRight, secondLeft, secondRight);
        }

        /// <summary>
        /// Проверяет, попадает ли ip адрес в диапазон.
        /// </summary> 
        /// <returns>True - если ip адрес попадает диапазон, иначе - false.</returns>
        public static bool IsIpAddressInRange(string ip, string leftIp, string rightIp)
        {
            uint ipAddress = ConvertToNumber(ip);
            uint leftIpAddress = ConvertToNumber(leftIp);
            uint rightIpAddress = ConvertToNumber(rightIp);

            return ipAddress >= leftIpAddress && ipAddress <= rightIpAddress;
        }

        /// <summary>
        /// Сравнить два IP-адреса
        /// </summary>
        /// <param name="leftIp">Первый IP-адрес</param>
        /// <param name="rightIp">Второй IP-адрес</param>
        /// <returns><c>true</c> если первый IP-адрес меньше второго, иначе <c>false</c></returns>
        public static bool IsLess(string leftIp, string rightIp)
        {
            uint number1 = ConvertToNumber(leftIp);
            uint number2 = ConvertToNumber(rightIp);
            return number1 < number2;
        }

        /// <summary>
        /// Создает диапазоны ip-адресов, которые входят в источниках ip-диапазонов
        /// </summary>
        /// <param name="firstRanges"></param>
        /// <param name="secondRanges"></param>
        /// <returns></returns>
        public static IEnumerable<TunnelIPRangeDto> MergeIPRanges(IEnumerable<TunnelIPRangeDto> firstRanges, IEnumerable<TunnelIPRangeDto> secondRanges)
        {
            var mergedRanges = new List<TunnelIPRangeDto>();

            // Single addresses are set aside and each list is sorted by numeric left bound, which
            // the two-way merge below relies on.
            var sortedFirstRanges = firstRanges.Where(x => !x.IsSingleIPAddress).OrderBy(x => ConvertToNumber(x.IPLeft.ToString()));
            var sortedSecondRanges = secondRanges.Where(x => !x.IsSingleIPAddress).OrderBy(x => ConvertToNumber(x.IPLeft.ToString()));
            using (IEnumerator<TunnelIPRangeDto> firstEnumerator = sortedFirstRanges.GetEnumerator(),
                secondEnumerator = sortedSecondRanges.GetEnumerator())
            {
                Boolean hasFirst = firstEnumerator.MoveNext(),
                        hasSecond = secondEnumerator.MoveNext();

                // Standard merge of two sorted sequences: always take the smaller left bound so
                // AddToMergedRanges sees ranges in ascending order and only has to compare with
                // the last one.
                while (hasFirst && hasSecond)
                {
                    if (IsLess(firstEnumerator.Current.IPLeft, secondEnumerator.Current.IPLeft))
                    {
                        AddToMergedRanges(mergedRanges, firstEnumerator.Current);
                        hasFirst = firstEnumerator.MoveNext();
                    }
                    else
                    {
                        AddToMergedRanges(mergedRanges, secondEnumerator.Current);
                        hasSecond = secondEnumerator.MoveNext();
                    }
                }
                while (hasFirst)
                {
                    AddToMergedRanges(mergedRanges, firstEnumerator.Current);
                    hasFirst = firstEnumerator.MoveNext();
                }
                while (hasSecond)
                {
                    AddToMergedRanges(mergedRanges, secondEnumerator.Current);
                    hasSecond = secondEnumerator.MoveNext();
                }
            }
            // соединяем одиночные ip-адреса и сами отфильтровываем дубликаты
            mergedRanges.AddRange(firstRanges.Where(x => x.IsSingleIPAddress).Union(
                secondRanges.Where(x => x.IsSingleIPAddress)
                , new TunnelIPRangeEqualityComparer() ));

            return mergedRanges;
        }

        #endregion
        #region [ Private Methods ]


        /// <summary>
        /// Requires ranges to arrive sorted by left bound; the result stays sorted and
        /// non-overlapping.
        /// </summary>
        private static void AddToMergedRanges(List<TunnelIPRangeDto> mergedRanges, TunnelIPRangeDto newRange)
        {
            var lastRange = mergedRanges.LastOrDefault();
            if (lastRange == null)
            {
                mergedRanges.Add(newRange);
                return;
            }

            if (CanBeJoined(newRange, lastRange))
            {
                // Replaces the last entry rather than mutating it, so the input DTOs are left
                // unchanged.
                mergedRanges[mergedRanges.Count - 1] = JoinRanges(newRange, lastRange);
            }
            else
            {
                mergedRanges.Add(newRange);
            }
        }

        private static bool CanBeJoined(TunnelIPRangeDto newRange, TunnelIPRangeDto lastRange)
        {
            var newLeftIp = ConvertToNumber(newRange.IPLeft.ToString());
            var lastRightIp = ConvertToNumber(lastRange.IPRight.ToString());
            return lastRightIp + 1 >= newLeftIp;
        }

        /// <summary>
        /// Преобразовать IP-адрес в число
        /// </summary>
        /// <param name="ipAddress">IP-адрес</param>
        /// <returns>Число, соответствующее IP-адресу</returns>
        private static uint ConvertToNumber(string ipAddress)
        {
            ipAddress = HandleIpAddressString(ipAddress);

            var address = IPAddress.Parse(ipAddress);
            var addressBytes = address.GetAddressBytes();
            var number = BitConverter.ToInt32(addressBytes, 0);
            var hostOrderNumber = IPAddress.HostToNetworkOrder(number);
            var convertedBytes = BitConverter.GetBytes(hostOrderNumber);
            return BitConverter.ToUInt32(convertedBytes, 0);
        }

        /// <summary>
        /// Есть ли пересечение двух диапазонов.
        /// </summary>
        /// <param name="firstIpLeft">Левая граница первого диапазона.</param>
        /// <param name="firstIpRight">Правая граница первого диапазона.</param>
        /// <param name="secondIpLeft">Левая граница второго диапазона.</param>
        /// <param name="secondIpRight">Правая граница второго диапазона.</param>
        /// <returns>True - если диапазоны пересекаются, иначе - false.</returns>
        private static bool ExistsIntersectOfIPRanges(string firstIpLeft, string firstIpRight, string secondIpLeft, string secondIpRight)
        {
            uint firstLeftIp = ConvertToNumber(firstIpLeft);
            uint firstRightIp = ConvertToNumber(firstIpRight);

            uint secondLeftIp = ConvertToNumber(secondIpLeft);
            uint secondRightIp = ConvertToNumber(secondIpRight);

            // A reversed range throws instead of returning false, so callers must validate bounds
            // first.
            if (firstLeftIp > firstRightIp)
            {
                throw new ArgumentException(Resources.LowerBoundCannotBeLessThanRightBound, "firstIpLeft");
            }
            if (secondLeftIp > secondRightIp)
            {
                throw new ArgumentException(Resources.LowerBoundCannotBeLessThanRightBound, "secondIpLeft");
            }

            // Two ranges overlap exactly when one's left bound falls inside the other; bounds are
            // inclusive, so touching ranges count.
            if (firstLeftIp <= secondLeftIp && secondLeftIp <= firstRightIp)
            {
                return true;
            }
            if (secondLeftIp <= firstLeftIp && firstLeftIp <= secondRightIp)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Сравнить два IP-адреса
        /// </summary>
        /// <param name="leftIp">Первый IP-адрес</param>
        /// <param name="rightIp">Второй IP-адрес</param>
        /// <returns><c>true</c> если первый IP-адрес меньше второго, иначе <c>false</c></returns>
        private static bool IsLess(IPAddress leftIp, IPAddress rightIp)
        {
            uint number1 = ConvertToNumber(leftIp.ToString());
            uint number2 = ConvertToNumber(rightIp.ToString());
            return number1 < number2;
        }

        private static TunnelIPRangeDto JoinRanges(TunnelIPRangeDto newRange, TunnelIPRangeDto lastRange)
        {
            // Takes the smaller left and the larger right, so a range nested inside the last one
            // leaves it unchanged.
            IPAddress newLeft = IsLess(newRange.IPLeft, lastRange.IPLeft) ? newRange.IPLeft : lastRange.IPLeft;
            IPAddress newRight = IsLess(newRange.IPRight, lastRange.IPRight) ? lastRange.IPRight : newRange.IPRight;

            return new TunnelIPRangeDto(newLeft.ToString(), newRight.ToString());
        }
        #endregion

        private class TunnelIPRangeEqualityComparer : IEqualityComparer<TunnelIPRangeDto>
        {
            public bool Equals(TunnelIPRangeDto x, TunnelIPRangeDto y)
            {
                // Equality compares both bounds by value, so the same single address from both
                // lists appears once in the merge.
                if (x == null && y == null)
                    return true;
                if (x == null || y == null)
                    return false;
                return x.IPLeft.Equals(y.IPLeft) && x.IPRight.Equals(y.IPRight);
            }

            public int GetHashCode(TunnelIPRangeDto obj)
            {
                // Null bounds add 0; multiplying the left part by 37 keeps swapped bounds from
                // hashing alike.
                int leftpart = 0;
                int rightpart = 0;
                if (obj.IPLeft != null)
                    leftpart = obj.IPLeft.GetHashCode() * 37;
                if (obj.IPRight != null)
                    rightpart = obj.IPRight.GetHashCode();
                return leftpart + rightpart;
            }

        }
    }
}
