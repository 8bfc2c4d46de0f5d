using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Templates
{
    /// <summary>
    /// Секция шаблона с настройками WINS-серверов, применимая к узлам любого типа.
    /// </summary>
    public class WinsServersSection : TemplateSection
    {
        public override TemplateSectionType SectionType
        {
            get { return TemplateSectionType.WinsServers; }
        }

        /// <summary>
        /// Compatible with every node type.
        /// </summary>
        protected override TemplateNodeType ApplicableNodeType
        {
            get { return TemplateNodeType.Any; }
        }
    }
}
