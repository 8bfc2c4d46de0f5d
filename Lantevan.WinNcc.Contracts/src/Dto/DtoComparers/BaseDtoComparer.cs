/*
 * Equality comparer that treats two BaseDto objects as equal when their Id values match, whatever
 * their other fields or runtime types.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts.Dto.DtoComparers
{
    public class BaseDtoComparer: IEqualityComparer<BaseDto>
    {
        public bool Equals(BaseDto firstObject, BaseDto secondObject)
        {
            if (firstObject.Id == secondObject.Id)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Id itself, so two DTOs with Id 5 both hash to 5, matching Equals; both methods
        /// read Id directly, so arguments must be non-null.
        /// </summary>
        public int GetHashCode(BaseDto dto)
        {
            return dto.Id;
        }
    }
}
