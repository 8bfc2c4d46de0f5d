/*
 * Models a roles section that holds many elements. Each element is read through a RoleElement
 * wrapper, which keeps the applied task ID, number, permission level, special symbol, additional
 * properties and terminal settings as text in its TemplateElement. The additional properties are
 * kept as a small XML fragment of value entries keyed by integer name. Each read or write parses
 * that fragment into a RoleAdditionalProperties dictionary, and each write saves the whole
 * fragment back. AddRole builds a wrapper over a new element, which fills in its data and
 * defaults, and then adds the element to the section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Terminal;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class RoleAdditionalProperties
    {
        private readonly Dictionary<AppliedTaskRegistrationPropertyName, string> properties;

        internal RoleAdditionalProperties(string xml)
        {
            // Blank or null XML gives an empty dictionary instead of a parse error.
            if (String.IsNullOrWhiteSpace(xml))
            {
                properties = new Dictionary<AppliedTaskRegistrationPropertyName, string>();
            }
            else
            {
                // Each name attribute is cast to int and then to the enum. For example, a value
                // entry with name 3 and text x becomes key 3 with value x. A repeated name makes
                // ToDictionary throw, and a missing name attribute fails the int cast.
                properties = XElement.Parse(xml).Elements("value")
                    .Select(x => new { Name = (AppliedTaskRegistrationPropertyName)(Int32)x.Attribute("name"), x.Value })
                    .ToDictionary(x => x.Name, x => x.Value);
            }
        }

        public IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> GetAllProperties()
        {
            // Each raw string is wrapped in a new StringMetadata. The result is a separate
            // dictionary, so changes made to it are not stored.
            return properties.ToDictionary(x => x.Key, x => (BaseMetadata)new StringMetadata() { Value = x.Value });
        }

        public BaseMetadata GetProperty(AppliedTaskRegistrationPropertyName name)
        {
            // The indexer throws KeyNotFoundException when the name was never set.
            return new StringMetadata() { Value = properties[name] };
        }

        public void SetProperty(AppliedTaskRegistrationPropertyName name, BaseMetadata value)
        {
            // Adds or replaces the entry with the text of value.GetValue().
            properties[name] = value.GetValue().ToString();
        }

        public string ToXml()
        {
            // Keys are written as integers so that the constructor's int cast can read them back.
            // DisableFormatting leaves out indentation.
            var inner = properties.Select(x => new XElement("value",
                new XAttribute("name", (int)x.Key),
                x.Value
                ));
            var doc = new XElement("values", inner);
            return doc.ToString(SaveOptions.DisableFormatting);
        }
    }

    public class RoleElement
    {
        private const string AdditionalPropertiesPropertyName = "AdditionalProperties";
        private const string Id = "ID";
        private const string NumberPropertyName = "Number";
        private const string PermissionLevelPropertyName = "PermissionLevel";
        private const string SpecialSymbolPropertyName = "SpecialSymbol";
        private const string TerminalSettingsPropertyName = "TerminalSettings";

        /// <summary>
        /// The wrapped element is the only storage for role data, so several wrappers over one
        /// element see the same values.
        /// </summary>
        private readonly TemplateElement element;

        /// <summary>
        /// Used for new roles. The ID and number are written first because
        /// SetDefaultAdditionalProperties reads Number back from the element to choose its
        /// defaults.
        /// </summary>
        internal RoleElement(
            int appliedTaskId,
            AppliedTaskNumber code,
            char? permissionLevel,
            char? specialSymbol,
            TemplateElement element)
            : this(element)
        {
            AppliedTaskId = appliedTaskId;
            Number = code;
            // A null level or symbol is skipped, and the property is left unwritten.
            if (permissionLevel != null)
            {
                PermissionLevel = permissionLevel;
            }
            if (specialSymbol != null)
            {
                SpecialSymbol = specialSymbol;
            }
            SetDefaultAdditionalProperties();
        }

        /// <summary>
        /// The eight IG roles whose additional properties start with IgFirewallType set to
        /// FirewallTypeA.
        /// </summary>
        private readonly AppliedTaskNumber[] igFirewallRoles = new[]
        {
            AppliedTaskNumber.IG100A0, AppliedTaskNumber.IG100A1, AppliedTaskNumber.IG100B0, AppliedTaskNumber.IG100B1,
            AppliedTaskNumber.IG10A0, AppliedTaskNumber.IG10A1, AppliedTaskNumber.IG10B0, AppliedTaskNumber.IG10B1, 
        };


        /// <summary>
        /// Used to view existing elements, for example from RolesSection.Roles; it writes nothing.
        /// </summary>
        internal RoleElement(TemplateElement element)
        {
            this.element = element;
        }

        public int AppliedTaskId
        {
            // Int32.Parse throws if the ID was never written or is not a number.
            get { return Int32.Parse(element.GetProperty(Id)); }
            set { element.SetProperty(Id, value.ToString()); }
        }

        public AppliedTaskNumber Number
        {
            // Number is stored as the enum's integer value, not its name. For example, a member
            // whose value is 5 is saved as "5".
            get { return (AppliedTaskNumber)Int32.Parse(element.GetProperty(NumberPropertyName)); }
            set { element.SetProperty(NumberPropertyName, ((int)value).ToString()); }
        }

        public char? PermissionLevel
        {
            get { return ParseChar(element.GetProperty(PermissionLevelPropertyName)); }
            // A null char is written as an empty string, which ParseChar reads back as null.
            set { element.SetProperty(PermissionLevelPropertyName, value.ToString()); }
        }

        public char? SpecialSymbol
        {
            get { return ParseChar(element.GetProperty(SpecialSymbolPropertyName)); }
            set { element.SetProperty(SpecialSymbolPropertyName, value.ToString()); }
        }

        private string AdditionalProperties
        {
            get { return element.GetProperty(AdditionalPropertiesPropertyName); }
            set { element.SetProperty(AdditionalPropertiesPropertyName, value); }
        }
        private string TerminalSettings
        {
            get { return element.GetProperty(TerminalSettingsPropertyName); }
            set { element.SetProperty(TerminalSettingsPropertyName, value); }
        }

        public IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> GetAllAdditionalProperties()
        {
            return new RoleAdditionalProperties(AdditionalProperties).GetAllProperties();
        }

        public BaseMetadata GetProperty(AppliedTaskRegistrationPropertyName name)
        {
            return new RoleAdditionalProperties(AdditionalProperties).GetProperty(name);
        }

        /// <summary>
        /// Returns null when no terminal settings are stored, so callers must check for it.
        /// </summary>
        public TerminalWrapper GetTerminalSettings()
        {
            var settings = TerminalSettings;
            if (string.IsNullOrWhiteSpace(settings))
                return null;
            return TerminalWrapper.CreateFromXml(settings);
        }

        public void SetProperty(AppliedTaskRegistrationPropertyName name, BaseMetadata value)
        {
            // Read, change, write: the current XML is parsed, one entry is changed, and the whole
            // fragment is saved back.
            RoleAdditionalProperties props = new RoleAdditionalProperties(AdditionalProperties);
            props.SetProperty(name, value);
            AdditionalProperties = props.ToXml();
        }

        public void SetProperty(AppliedTaskRegistrationPropertyName name, string value)
        {
            SetProperty(name, (BaseMetadata)new StringMetadata() { Value = value });
        }

        public void SetTerminalSettings(TerminalWrapper terminalWrapper)
        {
            // Only the VipNetTerminal role takes terminal settings. Any other number throws before
            // anything is written.
            if (Number != AppliedTaskNumber.VipNetTerminal)
                throw new ArgumentException("TerminalSettings can be set only to VipNetTerminal role registration");

            TerminalSettings = terminalWrapper.SaveToXml();
        }

        private char? ParseChar(string property)
        {
            if (string.IsNullOrWhiteSpace(property))
                return null;

            // Single throws if the text has more than one character, so "AB" throws while "A"
            // gives 'A'.
            return property.Single();
        }

        private void SetDefaultAdditionalProperties()
        {
            // Communication roles start with the chat and file exchange signs set to "true". Each
            // call to SetProperty parses and saves the XML again.
            if (Number == AppliedTaskNumber.Communication)
            {
                SetProperty(AppliedTaskRegistrationPropertyName.ChatSign, "true");
                SetProperty(AppliedTaskRegistrationPropertyName.FileExchangeSign, "true");
            }
            if (igFirewallRoles.Contains(Number))
            {
                SetProperty(AppliedTaskRegistrationPropertyName.IgFirewallType, IgFirewallType.FirewallTypeA.ToString());
            }
        }
    }

    public class RolesSection : TemplateSection
    {
        protected RolesSection()
        { }

        public IEnumerable<RoleElement> Roles
        {
            // New wrappers are made on each enumeration, so they reflect the elements at that
            // moment.
            get { return Elements.Select(x => new RoleElement(x)); }
        }

        public override TemplateSectionType SectionType => TemplateSectionType.Roles;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Any;
        /// <summary>
        /// Lets the section hold many role elements; because of this, SingleElement throws in this
        /// section.
        /// </summary>
        protected override bool HasSingleElement => false;

        public RoleElement AddRole(int appliedTaskId, AppliedTaskNumber code, char? permissionLevel = null, char? specialSymbol = null)
        {
            // A repeated applied task ID is rejected. The same Number under a different ID is not
            // checked here.
            if (Roles.Any(x => x.AppliedTaskId == appliedTaskId))
                throw new ArgumentException("Such node already exists");

            var element = new TemplateElement();
            // The wrapper writes the role's data and defaults into the element before AddElement
            // attaches it to the section.
            var roleElement = new RoleElement(appliedTaskId, code, permissionLevel, specialSymbol, element);

            AddElement(element);

            return roleElement;
        }

        public void RemoveRole(AppliedTaskNumber taskNumber)
        {
            // SingleOrDefault throws if two roles share the number. With no match it gives null,
            // and RemoveElement then does nothing.
            var elementToRemove = Elements.SingleOrDefault(x => new RoleElement(x).Number == taskNumber);
            RemoveElement(elementToRemove);
        }

        public void RemoveRole(int appliedTaskId)
        {
            // Looks the role up by ID the same way; an unknown ID leaves the section unchanged.
            var elementToRemove = Elements.SingleOrDefault(x => new RoleElement(x).AppliedTaskId == appliedTaskId);
            RemoveElement(elementToRemove);
        }

        public int[] GetAppliedTaskIds()
        {
            // The IDs are returned in element order.
            return Roles.Select(x => x.AppliedTaskId).ToArray();
        }
    }
}
