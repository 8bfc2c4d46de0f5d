/*
 * Holds a name mask prefix and a name mask postfix as two text properties in the section's single
 * element. That element is created on the first read or write of either property.
 */
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class NameSection : TemplateSection
    {
        private const string MaskPostfixPropertyName = "MaskPostfix";
        private const string MaskPrefixPropertyName = "MaskPrefix";

        protected NameSection()
        { }

        public string MaskPostfix
        {
            get
            {
                // Both names are passed on every get and set, so whichever property is touched
                // first creates the element with both set to empty strings. A new section
                // therefore returns empty text for the other property as well.
                AddEmptyElementIfNone(MaskPostfixPropertyName, MaskPrefixPropertyName);

                return SingleElement.GetProperty(MaskPostfixPropertyName);
            }
            set
            {
                AddEmptyElementIfNone(MaskPostfixPropertyName, MaskPrefixPropertyName);
                // The value is passed to SetProperty as given; nothing here checks it for null or
                // content.
                SingleElement.SetProperty(MaskPostfixPropertyName, value);
            }
        }

        public string MaskPrefix
        {
            get
            {
                AddEmptyElementIfNone(MaskPostfixPropertyName, MaskPrefixPropertyName);
                return SingleElement.GetProperty(MaskPrefixPropertyName);
            }
            set
            {
                AddEmptyElementIfNone(MaskPostfixPropertyName, MaskPrefixPropertyName);
                SingleElement.SetProperty(MaskPrefixPropertyName, value);
            }
        }

        public override TemplateSectionType SectionType => TemplateSectionType.Name;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Any;
    }
}
