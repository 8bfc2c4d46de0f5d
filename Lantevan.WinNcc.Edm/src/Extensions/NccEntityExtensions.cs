/*
 * Finds an entity's persistent class through NHibernate, looking past any proxy.
 */
using System;
using NHibernate.Proxy;

namespace Lantevan.WinNcc.Edm.Extensions
{
	public static class NccEntityExtensions
	{
		public static Type GetRealType(this INccEntity2 value)
		{
			return NHibernateProxyHelper.GuessClass(value);
		}
	}
}
