/*
 * Stores an optional coordinator ID as text in the section's single element, which is created with
 * an empty Id on first read or write. Only workstation and endpoint templates are accepted.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public class CoordinatorSection : TemplateSection
    {
        private const string CoordinatorIdPropertyName = "Id";

        protected CoordinatorSection()
        { }

        public int? CoordinatorId
        {
            get
            {
                AddEmptyElementIfNone(CoordinatorIdPropertyName);

                return ParseId(SingleElement.GetProperty(CoordinatorIdPropertyName));
            }
            set
            {
                AddEmptyElementIfNone(CoordinatorIdPropertyName);
                // A null ID is written as an empty string, because ToString on an empty int?
                // returns one.
                SingleElement.SetProperty(CoordinatorIdPropertyName, value.ToString());
            }
        }

        public override TemplateSectionType SectionType => TemplateSectionType.Coordinator;
        protected override TemplateNodeType ApplicableNodeType => TemplateNodeType.Workstation | TemplateNodeType.Endpoint;

        private int? ParseId(string id)
        {
            // Blank text, such as the empty value written on creation or for a null ID, reads back
            // as null. Any other text goes to Int32.Parse, which throws if it is not a number.
            if (String.IsNullOrWhiteSpace(id))
                return null;

            return Int32.Parse(id);
        }
    }
}
