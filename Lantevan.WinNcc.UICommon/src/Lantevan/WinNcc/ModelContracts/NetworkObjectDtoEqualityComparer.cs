/*
 * Treats two NetworkObjectDto instances as equal when their Id values match and uses Id directly
 * as the hash code, so dictionaries and Distinct key these objects by Id alone. Both arguments
 * must be non-null, since Id is read without a null check.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.ModelContracts
{
    public class NetworkObjectDtoEqualityComparer : IEqualityComparer<NetworkObjectDto>
    {
        #region Implementation of IEqualityComparer<in NetworkObjectDto>

        public bool Equals(NetworkObjectDto x, NetworkObjectDto y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(NetworkObjectDto obj)
        {
            return obj.Id;
        }

        #endregion
    }
}
