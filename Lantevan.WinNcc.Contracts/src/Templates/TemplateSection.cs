using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Templates
{
    /// <summary>
    /// Defines a template section, which can contain one or more <see cref="TemplateElement"/>.
    /// </summary>
    public abstract class TemplateSection
    {
        /// <summary>
        /// Gets the type of the section
        /// </summary>
        public abstract TemplateSectionType SectionType { get; }

        /// <summary>
        /// Gets the elements of this section.
        /// </summary>
        public IEnumerable<TemplateElement> Elements => elements;

        /// <summary>
        /// Indicates whether section items should be removed if not exist in template.
        /// </summary>
        public bool RemoveOldData { get; set; }

        /// <summary>
        /// Gets the node type, applicable for this section.
        /// </summary>
        protected abstract TemplateNodeType ApplicableNodeType { get; }

        /// <summary>
        /// Gets a value indicating whether this section contains only a single element.
        /// </summary>
        protected virtual bool HasSingleElement => true;
        /// <summary>
        /// Gets the only single element of this section.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if section has more or less than one element.</exception>
        protected TemplateElement SingleElement
        {
            get
            {
                // Sections that allow many elements have no single element to return, so the
                // property refuses outright instead of picking one.
                if (!HasSingleElement)
                    throw new InvalidOperationException();

                // Single() throws when the section is empty, so callers ensure an element exists
                // first, usually through AddEmptyElementIfNone.
                return elements.Single();
            }
        }

        /// <summary>
        /// Adds a new element to a section.
        /// </summary>
        public void AddElement(TemplateElement element)
        {
            // Keeps single-element sections at no more than one element, so SingleElement never
            // meets two.
            if (HasSingleElement && elements.Any())
                throw new InvalidOperationException("Section can have only one element");

            elements.Add(element);
        }

        /// <summary>
        /// Checks if section has no elements.
        /// </summary>
        public bool IsEmpty() => !elements.Any();

        public void RemoveElement(TemplateElement element)
        {
            // Removing an element that is absent, including null, is a silent no-op.
            if (!elements.Contains(element))
                return;

            elements.Remove(element);
        }

        /// <summary>
        /// ApplicableNodeType is a flags value; a section declared for Workstation | Endpoint is
        /// compatible with either one.
        /// </summary>
        internal bool IsCompatibleWith(TemplateNodeType nodeType) => ApplicableNodeType.HasFlag(nodeType);

        /// <summary>
        /// Lazily creates the one element with every listed property set to an empty string, so
        /// later reads get "" rather than a missing value.
        /// </summary>
        protected void AddEmptyElementIfNone(params string[] propertyNames)
        {
            // Does nothing once any element exists, even if that element lacks some of the named
            // properties.
            if (!IsEmpty())
                return;

            var element = new TemplateElement();
            foreach (var propertyName in propertyNames)
            {
                element.SetProperty(propertyName, string.Empty);
            }
            AddElement(element);
        }

        private readonly List<TemplateElement> elements = new List<TemplateElement>();
    }
}
