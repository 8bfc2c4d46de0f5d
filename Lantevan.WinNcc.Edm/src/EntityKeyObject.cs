/*
 * Gives entities identity-based equality: two instances are equal when they have the same
 * proxy-unwrapped type, are both saved and share an Id; otherwise only the same reference is
 * equal. The == and != operators handle nulls and then defer to Equals.
 */
using System;
using NHibernate.Proxy;

namespace Lantevan.WinNcc.Edm
{
	public class EntityKeyObject
	{
		protected readonly int UnsavedValue;
		private int? cachedHashCode;

		public virtual int Id { get; protected internal set; }

		public virtual EntityKeyObject Self => this;

		public static bool operator ==(EntityKeyObject a, EntityKeyObject b)
		{
			if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
			{
				return true;
			}
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
			{
				return false;
			}
			if (ReferenceEquals(a, b))
			{
				return true;
			}
			return a.Equals(b);
		}

		public static bool operator !=(EntityKeyObject a, EntityKeyObject b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			var that = obj as EntityKeyObject;

			if (ReferenceEquals(that, null))
			{
				return false;
			}

			if (GetRealType() != that.GetRealType())
			{
				return false;
			}

			if (!IsTransient() && !that.IsTransient() && Id == that.Id)
			{
				return true;
			}

			return ReferenceEquals(this, that);
		}

		/// <summary>
		/// The first result is cached, so the hash stays fixed even if a transient object later
		/// gets its Id; a saved entity hashes its type name followed by its Id.
		/// </summary>
		public override int GetHashCode()
		{
			if (cachedHashCode.HasValue)
			{
				return cachedHashCode.Value;
			}
			cachedHashCode = IsTransient() ? base.GetHashCode() : String.Format("{0}{1}", GetRealType(), Id).GetHashCode();
			return cachedHashCode.Value;
		}

		/// <summary>
		/// Unwraps NHibernate proxies so a lazy proxy and the loaded entity count as one type.
		/// </summary>
		public virtual Type GetRealType()
		{
			return NHibernateProxyHelper.GuessClass(this);
		}

		public virtual bool IsTransient()
		{
			return Id == UnsavedValue;
		}
	}
}
