/*
 * Describes a domain object for converter messages by display name, tag and type, which ToString
 * renders for log text.
 */
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
	public class ObjectEventProxy
	{
		public ObjectEventProxy(string displayName, string objectTag, DomainModel objectType)
		{
			DisplayName = displayName;
			ObjectTag = objectTag;
			ObjectType = objectType;
		}

		public string DisplayName { get; set; }

		public string ObjectTag { get; set; }

		public DomainModel ObjectType { get; set; }

		public override string ToString()
		{
			string toStringResult = string.Empty;
			// A zero type is left out. Each part that is present ends with a comma, so name "A"
			// alone gives "Object name:'A'," and all parts empty give an empty string.
			if (ObjectType != 0)
			{
				toStringResult = string.Format("Object type:'{0}',", ObjectType);
			}
			if (!string.IsNullOrEmpty(DisplayName))
			{
				toStringResult += string.Format("Object name:'{0}',", DisplayName);
			}
			if (!string.IsNullOrEmpty(ObjectTag))
			{
				toStringResult += string.Format("Object tag:'{0}',", ObjectTag);
			}
			return toStringResult;
		}
	}
}
