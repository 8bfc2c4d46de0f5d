/*
 * Converts a Template to and from XML: a "template" root with an integer "type" attribute,
 * "section" children and, inside each, "element" nodes holding named "property" values. FromXml
 * parses the text and rebuilds the tree through CreateSection and CreateElement. ToXml walks it
 * back out through the two CreateXElement overloads.
 */
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Contracts.Helpers
{
	/// <summary>
	/// Представляет класс для сериализации шаблонов в xml и обратно
	/// </summary>
	public class TemplateSerializer
	{
		#region Methods

		/// <summary>
		/// Создает шаблон из xml'я
		/// </summary>
		/// <param name="xml">xml со значениями шаблона</param>
		public static Template FromXml(string xml)
		{
			// An empty result from ToXml for a null template comes back here as null.
			if (string.IsNullOrWhiteSpace(xml))
				return null;

			XElement el = XElement.Parse(xml);
			// The int cast throws if the "type" attribute is missing or not a number.
			Template ret = new Template((TemplateNodeType)(int)el.Attribute("type"));

			foreach (var section in el.Elements("section"))
				ret.AddSection(CreateSection(section));

			return ret;
		}

		/// <summary>
		/// Сериализует шаблон в xml
		/// </summary>
		/// <param name="template">шаблон</param>
		public static string ToXml(Template template)
		{
			if (template == null)
				return string.Empty;

			XElement el = new XElement("template",
				new XAttribute("type", (int)template.NodeType),
				template.Sections.Select(CreateXElement));

			// Без выключения форматирования не работает корректно сравнение с NULL-ии
			// т.к. переносы строк и прочее, после сериализации.
			return el.ToString(SaveOptions.DisableFormatting);
		}

		private static TemplateElement CreateElement(XElement element)
		{
			TemplateElement ret = new TemplateElement();

			foreach (XElement prop in element.Elements("property"))
			{
				// A property without a "name" attribute fails here with a null reference.
				ret.SetProperty(prop.Attribute("name").Value, prop.Value);
			}

			return ret;
		}

		private static TemplateSection CreateSection(XElement sectionXml)
		{
			string sectionName = sectionXml.Attribute("name").Value;
			// ToXml writes the section type's enum name, so Enum.Parse reads it back; an unknown
			// name throws.
			TemplateSection section = Template.CreateSection((TemplateSectionType)System.Enum.Parse(typeof(TemplateSectionType), sectionName));
			// ToXml writes "true" or "false" here, which this bool cast accepts.
			section.RemoveOldData = (bool)sectionXml.Attribute("remove-old-data");

			foreach (XElement elementXml in sectionXml.Elements("element"))
			{
				section.AddElement(CreateElement(elementXml));
			}

			return section;
		}

		private static XElement CreateXElement(TemplateSection section)
		{
			// The enum and bool are stored as text (name, then "true"/"false"), matching what
			// CreateSection parses.
			return new XElement("section",
				new XAttribute("name", section.SectionType),
				new XAttribute("remove-old-data", section.RemoveOldData),
				section.Elements.Select(CreateXElement)
				);
		}

		private static XElement CreateXElement(TemplateElement element)
		{
			return new XElement("element",
							   element.AllProperties
						.Select(prop =>
						{
							return
								new XElement("property", new XAttribute("name", prop.Key), prop.Value);
						}));
		}

		#endregion
	}
}
