/*
 * Extends a Unity container to resolve an IAction registered under a given name. It returns null
 * when no such registration exists and logs any failure as an infrastructure error before
 * rethrowing it.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Core;
using Unity;

namespace Lantevan.WinNcc.Workflow
{
	public static class ServiceLocatorExtensionForAction
	{
		public static IAction CreateAction(this IUnityContainer serviceLocator, string name)
		{
			try
			{
				if (!serviceLocator.Registrations.Any(item => ReferenceEquals(item.RegisteredType, typeof(IAction)) && item.Name == name))
				{
					return null;
				}

				return serviceLocator.Resolve<IAction>(name);
			}
			catch (Exception exception)
			{
				WinNccLogger.WriteError(exception, "Infrastructure");
				throw;
			}
		}
	}
}
