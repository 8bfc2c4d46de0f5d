/*
 * Holds one resource key and resolves it to description text on each read; no AttributeUsage is
 * declared, so the defaults apply.
 */
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.Attributes
{
	public class ResourceDescriptionAttribute : ResourceAttribute
	{
		public ResourceDescriptionAttribute(string resourceKey)
		{
			descriptionKey = resourceKey;
		}

		public string Description
		{
			get { return GetResourceString(descriptionKey); }
		}

		private readonly string descriptionKey;
	}
}
