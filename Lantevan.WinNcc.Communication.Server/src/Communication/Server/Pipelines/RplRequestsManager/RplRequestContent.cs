/*
 * Holds the fields of one RPL request, filled by reflection from key=value records read through an
 * IRplRequestSource. The static constructor maps each RplRequestFieldAttribute to its property
 * once, and Initialize parses the records into a key-to-values dictionary and copies each matching
 * key into its property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Core;
using System;
using Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager.Attributes;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	public class RplRequestContent
	{
		private static readonly IDictionary<RplRequestFieldAttribute, PropertyInfo> propertiesDictionary;

		static RplRequestContent()
		{
			propertiesDictionary = new Dictionary<RplRequestFieldAttribute, PropertyInfo>();
			// Only public properties that carry the attribute are mapped.
			foreach (var property in typeof(RplRequestContent).GetProperties()) {
				var attributes = property.GetCustomAttributes(typeof(RplRequestFieldAttribute), false).Cast<RplRequestFieldAttribute>();
				if (attributes.Any()) {
					propertiesDictionary.Add(attributes.First(), property);
				}
			}
		}

		public RplRequestContent()
		{
			// Both lists start empty, so a request without APPID or NLID gives empty lists rather
			// than null.
			AppIdList = new List<string>();
			NlidList = new List<string>();
		}

		private string actn;

		[RplRequestField(RplRequestConsts.ACTN)]
		public string Actn
		{
			// A blank ACTN reads as an empty string, which the factory maps to the
			// new-network-node processor.
			get { return string.IsNullOrWhiteSpace(actn) ? string.Empty : actn; }
			set { actn = value; }
		}
		[RplRequestField(RplRequestConsts.APPID, true)]
		public IList<string> AppIdList { get; set; }
		[RplRequestField(RplRequestConsts.CN)]
		public string CnAttribute { get; set; }
		[RplRequestField(RplRequestConsts.CUID)]
		public string Cuid { get; set; }
		[RplRequestField(RplRequestConsts.GCRT)]
		public string Gcrt { get; set; }
		[RplRequestField(RplRequestConsts.NLID, true)]
		public IList<string> NlidList { get; set; }
		[RplRequestField(RplRequestConsts.NODE)]
		public string Node { get; set; }
		[RplRequestField(RplRequestConsts.PUID)]
		public string Puid { get; set; }
		[RplRequestField(RplRequestConsts.RUID)]
		public string Ruid { get; set; }
		[RplRequestField(RplRequestConsts.UNIT)]
		public string Unit { get; set; }
		[RplRequestField(RplRequestConsts.USER)]
		public string User { get; set; }
		[RplRequestField(RplRequestConsts.USID)]
		public string Usid { get; set; }

		public void Initialize(IRplRequestSource requestSource)
		{
			var rplRequestContent = GetRplRequestContent(requestSource);

			foreach (var attribute in propertiesDictionary.Keys) {
				// Fields missing from the records leave their property at its default.
				if (rplRequestContent.ContainsKey(attribute.FieldName)) {
					var property = propertiesDictionary[attribute];
					// Multiple fields receive the whole list of distinct values; single fields
					// receive only the first.
					if (attribute.IsMultiple) {
						property.SetValue(this, rplRequestContent[attribute.FieldName], null);
					}
					else {
						property.SetValue(this, rplRequestContent[attribute.FieldName].FirstOrDefault(), null);
					}
				}
			}
		}

		private IDictionary<string, List<string>> GetRplRequestContent(IRplRequestSource requestSource)
		{
			var rplRequestContent = new Dictionary<string, List<string>>();

			foreach (var record in requestSource.GetRecords()) {
				var items = record.Split('=');
				// Lines that do not split into exactly two parts are skipped silently, for example
				// a line with no '=' or "A=B=C".
				if (items.Length == 2) {
					// The key is trimmed and upper-cased, so "nlid = x" fills NLID; the value is
					// only trimmed.
					var key = items[0].Trim().ToUpper();
					var value = items[1].Trim();

					if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value)) {
						throw new RplRequestException(string.Format(Resources.LineAtRplQueryShouldNotHaveEmptyFieldsOrValues, record));
					}

					// A repeated value for the same key is dropped, and values keep the order in
					// which they first appear.
					if (!rplRequestContent.ContainsKey(key)) {
						rplRequestContent.Add(key, new List<string> { value });
					}
					else if (!rplRequestContent[key].Contains(value)) {
						rplRequestContent[key].Add(value);
					}
				}
			}

			return rplRequestContent;
		}
	}
}
