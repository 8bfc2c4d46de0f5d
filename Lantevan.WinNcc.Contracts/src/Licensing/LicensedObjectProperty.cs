/*
 * A name and value pair with value equality: two instances are equal when both strings match
 * ordinally, nulls included, and the hash code combines both with a multiplier of 397.
 */
using System;

namespace Lantevan.WinNcc.Contracts.Licensing
{
	public sealed class LicensedObjectProperty
	{
		public LicensedObjectProperty(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is LicensedObjectProperty && Equals((LicensedObjectProperty)obj);
		}

		public override int GetHashCode()
		{
			return ((Name != null ? Name.GetHashCode() : 0) * 397) ^ (Value != null ? Value.GetHashCode() : 0);
		}

		public override string ToString()
		{
			return String.Format("{0} = {1}", Name, Value);
		}

		/// <summary>
		/// This private overload is reached only from Equals(object) after the type check, so other
		/// is never null.
		/// </summary>
		private bool Equals(LicensedObjectProperty other)
		{
			return string.Equals(Name, other.Name) && string.Equals(Value, other.Value);
		}
	}
}
