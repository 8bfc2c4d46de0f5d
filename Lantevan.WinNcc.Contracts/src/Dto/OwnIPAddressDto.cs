/*
 * Carries one IP address as a string for the service contract and bases equality and the hash code
 * on that string alone.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// IP-адрес.
	/// </summary>
	[DtoDomainType(DomainType = DomainModel.OwnIPAddress)]
	[DataContract(Namespace = Namespaces.WinNccServiceModel)]
	public class OwnIPAddressDto : BaseDto, IEquatable<OwnIPAddressDto>
	{
		/// <summary>
		/// Значение IP-адреса.
		/// </summary>
		[DataMember]
		public string Value { get; set; }

		public override bool Equals(object obj)
		{
			// The runtime types must match exactly, so a derived instance never equals a base one,
			// even with the same Value.
			return obj != null && obj.GetType() == GetType() && Equals((OwnIPAddressDto)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public bool Equals(OwnIPAddressDto other)
		{
			if (other == null)
				return false;

			return other.Value == Value;
		}
	}
}
