namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Helpers;
    using Lantevan.WinNcc.Contracts.Templates;

    /// <summary>
    /// Представляет модель контекста для секций шаблона
    /// </summary>
    public class ContextForTemplateSection : ContextWithSource<TemplateContainerDto, TemplateSection>
    {
        /// <summary>
        /// Задает экземпляр класса контекста для секций шаблона
        /// </summary>
        /// <param name="value">Значение</param>
        public ContextForTemplateSection(TemplateSection value)
            : base(value)
        {
        }

        /// <summary>
        /// Возвращает или задаает список dns серверов
        /// </summary>
        public List<DnsWinsServerDto> DnsServers
        {
            get
            {
                // Returns a copy, so adding to the returned list does not change the source;
                // assign the property instead.
                return this.source.DnsServers.ToList();
            }

            set
            {
                // Stores a copy of the given list; a null value throws.
                this.source.DnsServers = value.ToList();
            }
        }

        /// <summary>
        /// Возвращает или задаает список wins серверов
        /// </summary>
        public List<DnsWinsServerDto> WinsServers
        {
            get
            {
                return this.source.WinsServers.ToList();
            }

            set
            {
                this.source.WinsServers = value.ToList();
            }
        }

        /// <summary>
        /// Обновляет значение
        /// </summary>
        protected override TemplateSection Refresh(TemplateContainerDto source)
        {
            // With no current section there is no section type to match, so null is returned
            // without parsing.
            if (this.Value == null)
            {
                return null;
            }
            
            var sections = TemplateSerializer.FromXml(source.TemplateContent);
            // The section with the same type as the current value, or null if the parsed content
            // has none.
            return sections.Sections.FirstOrDefault(s => s.SectionType == this.Value.SectionType);
        }
    }
}
