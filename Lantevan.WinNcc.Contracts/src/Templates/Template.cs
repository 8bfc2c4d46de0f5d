/*
 * Models a node configuration template: a node type plus at most one section of each section type,
 * each compatible with that node type. A static constructor runs once and discovers every concrete
 * TemplateSection class in its assembly. From these it builds two shared lookups, one from section
 * type to class and one from node type to compatible section types. CreateSection,
 * GetSectionsForNodeType and GetAvailableSections read these lookups. Instance methods enforce the
 * uniqueness and compatibility rules when sections are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Templates
{
    public sealed class Template
    {
        private static readonly IDictionary<TemplateNodeType, IEnumerable<TemplateSectionType>> nodeTypeToSectionTypeCache =
            new Dictionary<TemplateNodeType, IEnumerable<TemplateSectionType>>();

        private static readonly IDictionary<TemplateSectionType, Type> sectionsCache =
            new Dictionary<TemplateSectionType, Type>();

        private readonly TemplateNodeType nodeType;
        private readonly ICollection<TemplateSection> sections;

        /// <summary>
        /// Each concrete section class is instantiated through its possibly non-public
        /// parameterless constructor just to read its SectionType and compatibility. Two classes
        /// reporting the same SectionType make Dictionary.Add throw, which fails the type
        /// initializer and with it every later use of Template.
        /// </summary>
        static Template()
        {
            /* Предварительно наполняем кэш типами секций шаблонов
             * и типов узлов с которыми типы секций совместимы. */
            IEnumerable<Type> sectionTypes = typeof(TemplateSection).Assembly.GetTypes().Where(
                x => x.IsSubclassOf(typeof(TemplateSection)) && !x.IsAbstract);
            IEnumerable<TemplateSection> sections =
                sectionTypes.Select(i => (TemplateSection)Activator.CreateInstance(i, true)).ToArray();

            foreach (TemplateSection templateSection in sections)
            {
                sectionsCache.Add(templateSection.SectionType, templateSection.GetType());
            }

            // Only values defined by the enum get an entry. A combined flag value that is not a
            // named member has no key, and GetSectionsForNodeType throws KeyNotFoundException for
            // it.
            foreach (TemplateNodeType nodeType in Enum.GetValues(typeof(TemplateNodeType)))
            {
                nodeTypeToSectionTypeCache[nodeType] =
                    sections.Where(i => i.IsCompatibleWith(nodeType)).Select(i => i.SectionType)
                            .ToArray();
            }
        }

        public Template(TemplateNodeType nodeType)
        {
            this.nodeType = nodeType;
            sections = new List<TemplateSection>();
        }

        public TemplateNodeType NodeType
        {
            get { return nodeType; }
        }

        public IEnumerable<TemplateSection> Sections
        {
            get { return sections; }
        }

        public static TemplateSection CreateSection(TemplateSectionType sectionType)
        {
            if (!sectionsCache.ContainsKey(sectionType))
            {
                throw new ArgumentException("Incorrect template section: " + sectionType);
            }

            // A new instance is made on every call, so templates never share a section. The
            // non-public flag lets classes with protected constructors, such as
            // TunnelIPRangeSection, be created.
            var section = (TemplateSection)Activator.CreateInstance(sectionsCache[sectionType], true);
            section.RemoveOldData = false;

            return section;
        }

        /// <summary>
        /// Возвращает список секций, доступных для указанного типа узла.
        /// </summary>
        /// <param name="nodeType">Тип узла.</param>
        /// <returns>Список доступных секций.</returns>
        public static IEnumerable<TemplateSectionType> GetSectionsForNodeType(TemplateNodeType nodeType)
        {
            return nodeTypeToSectionTypeCache[nodeType];
        }

        /// <summary>
        /// Добавляет секцию в шаблон.
        /// </summary>
        /// <param name="section">Секция для добавления</param>
        public void AddSection(TemplateSection section)
        {
            // Rejects a second section of the same type, which is what lets GetSection use
            // SingleOrDefault without throwing.
            if (GetSection(section.SectionType) != null)
            {
                throw new BusinessRuleException("Section already exists");
            }

            if (!section.IsCompatibleWith(NodeType))
            {
                throw new BusinessRuleException("Cannot add this section");
            }

            sections.Add(section);
        }

        /// <summary>
        /// Возвращает список не добавленных в шаблон секций.
        /// </summary>
        /// <returns>Список свободных секций.</returns>
        public IEnumerable<TemplateSectionType> GetAvailableSections()
        {
            TemplateSectionType[] includedSections =
                Sections.Select(s => s.SectionType).ToArray();
            // Except also removes duplicates, so each free section type appears once.
            return GetSectionsForNodeType(NodeType).Except(includedSections);
        }

        /// <summary>
        /// Возвращает секцию по заданному типу секции.
        /// </summary>
        /// <param name="sectionType">Тип секции для поиска.</param>
        /// <returns>Найденная секция, либо null, если таковая отсутствует.</returns>
        public TemplateSection GetSection(TemplateSectionType sectionType)
        {
            return sections.SingleOrDefault(x => x.SectionType == sectionType);
        }

        public void OverwriteSections(IEnumerable<TemplateSection> templateSections)
        {
            // Clearing happens first, so if an incoming section is a duplicate or incompatible,
            // the template keeps only the sections added before the failing one.
            sections.Clear();
            foreach (TemplateSection section in templateSections)
            {
                AddSection(section);
            }
        }

        public void RemoveSection(TemplateSectionType sectionType)
        {
            // A missing section type is ignored rather than reported.
            TemplateSection sectionToRemove = sections.FirstOrDefault(s => s.SectionType == sectionType);
            if (sectionToRemove != null)
            {
                sections.Remove(sectionToRemove);
            }
        }
    }
}
