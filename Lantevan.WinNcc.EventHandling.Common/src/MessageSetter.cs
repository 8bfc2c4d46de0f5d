/*
 * Builds localized converter messages from resource strings. Each ConverterObjectType field
 * carries WordContextAttribute entries that map a grammatical context to a resource key, and the
 * static constructor reads them once into a lookup table. The public builders compose text from an
 * operation word, the object type name in a context chosen by the operation, and object names.
 * They wrap the result in MessageEventArgs through CustomMessage. A type name with no entry comes
 * out as "???".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{

	/// <summary>
	/// Placed on enum fields, several per field, one for each context. Representation resolves the
	/// key through the resource manager on every read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
	internal class WordContextAttribute : ResourceAttribute
	{
		private readonly string representationKey;

		public WordContextAttribute(WordContext context, string representationResourceKey)
		{
			Context = context;
			representationKey = representationResourceKey;
		}

		public WordContext Context { get; private set; }

		public string Representation
		{
			get { return GetResourceString(representationKey); }
		}

		/// <summary>
		/// A blank key yields null instead of a lookup. The table then stores null for that
		/// context, which formats as empty text rather than "???".
		/// </summary>
		protected override string GetResourceString(string resourceKey = "")
		{
			if (string.IsNullOrWhiteSpace(resourceKey))
			{
				return null;
			}
			return Resources.ResourceManager.GetString(resourceKey);
		}
	}

	public class ConverterMessageBuilder
	{
		/// <summary>
		/// Maps object type to context to display name. It is filled once by the static constructor
		/// and only read afterwards.
		/// </summary>
		private static readonly Dictionary<ConverterObjectType, Dictionary<WordContext, string>> ObjectTypeNames;

		/// <summary>
		///   Initializes static members of the <see cref="ConverterMessageBuilder" /> class.
		/// </summary>
		static ConverterMessageBuilder()
		{
			// Every defined enum value gets an entry, even one with no attributes. A miss in
			// GetObjectTypeName for a defined value therefore means a missing context, not a
			// missing type.
			var enumType = typeof(ConverterObjectType);
			ObjectTypeNames = new Dictionary<ConverterObjectType, Dictionary<WordContext, string>>();
			var objectTypes = enumType.GetEnumValues().OfType<ConverterObjectType>();
			foreach (ConverterObjectType objectType in objectTypes)
			{
				var objectTypeField = enumType.GetField(objectType.ToString());
				var objectTypeNamesDict = new Dictionary<WordContext, string>();
				var wordContextAttributes = objectTypeField.GetCustomAttributes(typeof(WordContextAttribute), false).OfType<WordContextAttribute>();
				foreach (var objectTypeAttr in wordContextAttributes)
				{
					// A later attribute for the same context overwrites an earlier one. The name
					// is read here, so it stays in the UI culture that is current when the class
					// is first used.
					objectTypeNamesDict[objectTypeAttr.Context] = objectTypeAttr.Representation;
				}
				ObjectTypeNames[objectType] = objectTypeNamesDict;
			}
		}

		/// <summary>
		/// Every builder ends here; this method only constructs the args.
		/// </summary>
		public MessageEventArgs CustomMessage(ConverterOperationType operationType, ConverterMessageType messageType, string message, 
			ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null)
		{
			return new MessageEventArgs(operationType, sourceObject, targetObjects, messageType, message);
		}

		/// <summary>
		/// Wraps the single-object error text; messageType is passed through unchanged, so the
		/// caller chooses it.
		/// </summary>
		public MessageEventArgs ErrorMessage(ConverterOperationType operationType, ConverterMessageType messageType, ConverterObjectType objectType, string objectName, 
			string errorMessage = null, ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null)
		{
			return CustomMessage(operationType, messageType, GetErrorMessage(operationType, objectType, objectName, errorMessage), sourceObject, targetObjects);
		}

		public MessageEventArgs ErrorMessage(ConverterOperationType operationType, ConverterMessageType messageType, ConverterObjectType objectType, string objectName, 
			ConverterObjectType targetObjectType, string targetObjectName, string errorMessage = null, ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null)
		{
			return CustomMessage(operationType, messageType, GetErrorMessage(operationType, objectType, objectName, targetObjectType, targetObjectName, errorMessage), sourceObject, targetObjects);
		}

		/// <summary>
		/// Picks a phrase by which parts are present. Both give WithTK with type then name; type
		/// alone gives WithTK2; name alone gives the quoted name; neither gives null. For example,
		/// ("", "Main") returns 'Main'.
		/// </summary>
		public string ObjectWithCollectiveType(string collectiveType, string objectName)
		{
			if (!string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(collectiveType))
			{
				return string.Format(Resources.WithTK, collectiveType, objectName);
			}
			if (!string.IsNullOrEmpty(collectiveType))
			{
				return string.Format(Resources.WithTK2, collectiveType);
			}
			if (string.IsNullOrEmpty(objectName))
			{
				return null;
			}
				return Quote(objectName);
		}

		/// <summary>
		/// Same cascade keyed on identifier. Both use WithID with the identifier first, identifier
		/// alone uses WithID2, name alone is quoted, and neither gives null.
		/// </summary>
		public string ObjectWithIdentifier(string objectName, string identifier)
		{
			if (!string.IsNullOrEmpty(objectName) && !string.IsNullOrEmpty(identifier))
			{
				return string.Format(Resources.WithID, identifier, objectName);
			}
			if (!string.IsNullOrEmpty(identifier))
			{
				return string.Format(Resources.WithID2, identifier);
			}
			if (string.IsNullOrEmpty(objectName))
			{
				return null;
			}
			return Quote(objectName);
		}

		/// <summary>
		/// A null name yields ''.
		/// </summary>
		public string Quote(string name)
		{
			return string.Format("'{0}'", name);
		}
		
		/// <summary>
		/// id selects the template in GetSuccessMessage: blank means Successfully, otherwise
		/// Successfully2.
		/// </summary>
		public MessageEventArgs SuccessMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName,
			ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null, string id = null)
		{
			return CustomMessage(operationType, ConverterMessageType.Successful, GetSuccessMessage(operationType, objectType, objectName, id), sourceObject, targetObjects);
		}

		public MessageEventArgs SuccessMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName, ConverterObjectType targetObjectType,
			string targetObjectName, ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null, string id = null)
		{
			return CustomMessage(operationType, ConverterMessageType.Successful, GetSuccessMessage(operationType, objectType, objectName, targetObjectType, targetObjectName), sourceObject, targetObjects);
		}

		/// <summary>
		/// The format is operation word, type name, object name, then ": detail" when errorMessage
		/// is given. Find takes the AddPreposition form of the type name and every other operation
		/// takes the nominative. For example, Create with no name and no detail yields
		/// "&lt;ErrorCreating&gt; &lt;type&gt; " with a trailing space.
		/// </summary>
		private static string GetErrorMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName, string errorMessage)
		{
			return string.Format("{0} {1} {2}{3}", GetErrorOperationName(operationType, objectType), GetObjectTypeName(objectType, operationType == ConverterOperationType.Find ? WordContext.AddPreposition : WordContext.NominativeCase), GetObjectNameString(objectName), 
				!string.IsNullOrEmpty(errorMessage) ? string.Format(": {0}", errorMessage) : string.Empty);
		}

		/// <summary>
		/// Adds the target type, worded by GetOperationWordContext, and the target name after the
		/// object name, with a space between each part.
		/// </summary>
		private static string GetErrorMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName, ConverterObjectType targetObjectType, 
			string targetObjectName, string errorMessage)
		{
			return string.Format("{0} {1} {2} {3} {4}{5}", GetErrorOperationName(operationType, objectType), GetObjectTypeName(objectType, operationType == ConverterOperationType.Find ? WordContext.AddPreposition : WordContext.NominativeCase), GetObjectNameString(objectName),
				GetObjectTypeName(targetObjectType, GetOperationWordContext(operationType)), GetObjectNameString(targetObjectName), !string.IsNullOrEmpty(errorMessage) ? string.Format(": {0}", errorMessage) : string.Empty);
		}

		/// <summary>
		/// Find is the only case built from a word plus the type's Ending form (NotFound + ending).
		/// Any operation not listed falls back to ErrorProcessing.
		/// </summary>
		private static string GetErrorOperationName(ConverterOperationType operationType, ConverterObjectType objectType)
		{
			switch (operationType)
			{
				case ConverterOperationType.Create:
					return Resources.ErrorCreating;
				case ConverterOperationType.Add:
				   return Resources.ErrorAdding;
				case ConverterOperationType.Link:
					return Resources.ErrorCreatingConnection;
				case ConverterOperationType.Register:
					return Resources.ErrorRegistering;
				case ConverterOperationType.Parse:
					return Resources.ErrorWhileParsing;
				case ConverterOperationType.Apply:
					return Resources.ErrorInApplication;
				case ConverterOperationType.Set:
					return Resources.InstallationError;
				case ConverterOperationType.Find:
					return Resources.NotFound + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.DosNccFetch:
					return Resources.ErrorRetrievingFromDatabaseDosNcc;
				default:
					return Resources.ErrorProcessing;
			}
		}

		private static string GetObjectNameString(string objectName)
		{
			if (string.IsNullOrEmpty(objectName))
			{
				return string.Empty;
			}
			return objectName;
		}

		/// <summary>
		/// Returns "???" when the type or context has no entry. A present entry can still be null
		/// when its attribute has a blank key.
		/// </summary>
		private static string GetObjectTypeName(ConverterObjectType objectType, WordContext wordContext)
		{
			if (!ObjectTypeNames.ContainsKey(objectType))
			{
				return "???";
			}
			if (!ObjectTypeNames[objectType].ContainsKey(wordContext))
			{
				return "???";
			}
			return ObjectTypeNames[objectType][wordContext];
		}

		/// <summary>
		/// Chooses the grammatical form of the target type name. Operations other than Add,
		/// Register and Link share GeneralPreposition.
		/// </summary>
		private static WordContext GetOperationWordContext(ConverterOperationType operationType)
		{
			switch (operationType)
			{
				case ConverterOperationType.Add:
					return WordContext.AddPreposition;
				case ConverterOperationType.Register:
					return WordContext.RegistrationPreposition;
				case ConverterOperationType.Link:
					return WordContext.LinkPreposition;
				default:
					return WordContext.GeneralPreposition;
			}
		}

		private static string GetSuccessMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName, string id = null)
		{
			// id is passed as the fourth format argument either way, for the template to use or
			// ignore.
			var template = string.IsNullOrWhiteSpace(id) ? Resources.Successfully : Resources.Successfully2;
			return string.Format(template, GetSuccessOperationName(operationType, objectType), GetObjectTypeName(objectType, WordContext.NominativeCase), GetObjectNameString(objectName), id);
		}

		/// <summary>
		/// The five arguments are the operation word, the nominative type, the name, the target
		/// type in the operation's prepositional form, and the target name.
		/// </summary>
		private static string GetSuccessMessage(ConverterOperationType operationType, ConverterObjectType objectType, string objectName, ConverterObjectType targetObjectType, string targetObjectName)
		{
			return string.Format(Resources.Successfully3, GetSuccessOperationName(operationType, objectType), GetObjectTypeName(objectType, WordContext.NominativeCase), GetObjectNameString(objectName),
				GetObjectTypeName(targetObjectType, GetOperationWordContext(operationType)), GetObjectNameString(targetObjectName));
		}

		private static string GetSuccessOperationEnding(ConverterObjectType objectType)
		{
			return GetObjectTypeName(objectType, WordContext.Ending);
		}

		/// <summary>
		/// Most operations append the type's Ending form to a fixed word. Apply does so only when
		/// that ending is non-empty and otherwise returns Aapplied. DosNccFetch formats the ending
		/// into its resource instead of appending it.
		/// </summary>
		private static string GetSuccessOperationName(ConverterOperationType operationType, ConverterObjectType objectType)
		{
			switch (operationType)
			{
				case ConverterOperationType.Create:
					return Resources.Created + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Add:
					return Resources.Added + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Link:
					return Resources.Linked + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Register:
					return Resources.Registred + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Parse:
					return Resources.Demolished + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Apply:
					var successOperationEnding = GetSuccessOperationEnding(objectType);
					if (!string.IsNullOrEmpty(successOperationEnding))
					{
						return Resources.Applied2 + successOperationEnding;
					}
					return Resources.Aapplied;
				case ConverterOperationType.Set:
					return Resources.IsSet + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.Find:
					return Resources.Found + GetSuccessOperationEnding(objectType);
				case ConverterOperationType.DosNccFetch:
					return string.Format(Resources.IsObtainedFromDatabaseDosNcc, GetSuccessOperationEnding(objectType));
				default:
					return Resources.Processed + GetSuccessOperationEnding(objectType);
			}
		}
	}
}
