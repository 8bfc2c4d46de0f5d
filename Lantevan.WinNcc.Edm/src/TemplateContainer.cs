using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Edm.TemplateValidation;
using Lantevan.WinNcc.Exceptions;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Edm
{
    using Template = Contracts.Templates.Template;

    /// <summary>
    /// Секция шаблона (настроек) ТУ
    /// </summary>
    public class TemplateContainer : DomainObject<TemplateContainer>, INccEntity2
    {
        private readonly IList<DnsAddress> dnsServers;        
        private readonly IList<WinsAddress> winsServers;

        /// <summary>
        /// The node type is kept as a plain int, and the property casts it back and forth, so any
        /// stored number comes back as a TemplateNodeType without being checked.
        /// </summary>
        private int nodeType;

        /// <summary>
        /// Максимальная длина имени нового шаблона
        /// </summary>
        private const int MaxTemplateNewNameLength = 255;

        /// <summary>
        /// Конструктор
        /// </summary>
        public TemplateContainer()
        {
            EntityStateEntry = new EntityStateEntry();
            // In a new container this is always the empty string, so the content starts out
            // non-null.
            TemplateContent = TemplateContent ?? string.Empty;
            dnsServers = new Collection<DnsAddress>();
            winsServers = new Collection<WinsAddress>();
        }

        /// <summary>
        /// Имя шаблона
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Комментарии
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Тип узла
        /// </summary>
        public virtual TemplateNodeType NodeType 
        {
            get 
            {
                return (TemplateNodeType)nodeType;
            }
            set 
            {
                nodeType = (int)value;
            }
        }

        /// <summary>
        /// Содержимое шаблона
        /// </summary>
        public virtual string TemplateContent { get; set; }

        /// <summary>
        /// Возвращает DNS-сервера, связанные с текущим объектом
        /// </summary>
        /// <returns>DNS-сервера, связанные с текущим объектом</returns>
        public virtual IEnumerable<DnsAddress> DnsServers
        {
            get
            {
                return dnsServers;
            }
        }

        /// <summary>
        /// Возвращает WINs-сервера, связанные с текущим объектом
        /// </summary>
        /// <returns>WINs-сервера, связанные с текущим объектом</returns>
        public virtual IEnumerable<WinsAddress> WinsServers
        {
            get
            {
                return winsServers;
            }
        }

        /// <summary>
        /// Сведения о состоянии комплексной сущности
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Задает DNS-сервера
        /// </summary>
        /// <param name="dnsServers">DNS-сервера</param>
        /// <remarks>Операция требует наличия транзакции для корректной работы</remarks>
        public virtual void SetDnsServers(IEnumerable<DnsAddress> dnsServers)
        {
            // The old list is cleared, and only the new servers are recorded, each as a Created
            // association in EntityStateEntry. Servers that were removed get no entry here.
            this.dnsServers.Clear();
            foreach (DnsAddress dnsServer in dnsServers)
            {
                this.dnsServers.Add(dnsServer);
                EntityStateEntry.Add(this, dnsServer, AssociationType.TemplateDnsServer,
                    Contracts.DataContracts.RelationType.OneToOne, DomainEventType.Added);
            }
        }

        /// <summary>
        /// Задает WINs-сервера
        /// </summary>
        /// <param name="winsServers">WINS-сервера</param>
        /// <remarks>Операция требует наличия транзакции для корректной работы</remarks>
        public virtual void SetWinsServers(IEnumerable<WinsAddress> winsServers)
        {
            this.winsServers.Clear();
            foreach (WinsAddress winsServer in winsServers)
            {
                this.winsServers.Add(winsServer);
                EntityStateEntry.Add(this, winsServer, AssociationType.TemplateWinsServer,
                    Contracts.DataContracts.RelationType.OneToOne, DomainEventType.Added);
            }
        }

        /// <summary>
        /// Создаёт и возвращает объект шаблона найденный по сериализованному строковому представлению
        /// </summary>
        public virtual Template GetTemplate()
        {
            // The object is rebuilt from the XML every time, so changes to it are lost unless they
            // are passed back through SetTemplate.
            return TemplateSerializer.FromXml(TemplateContent);
        }

        /// <summary>
        /// Задает Template в виде шаблона, до сериализации в формате xml
        /// </summary>
        /// <param name="template">Шаблон</param>        
        public virtual void SetTemplate(Template template)
        {
            this.TemplateContent = TemplateSerializer.ToXml(template);
        }

        /// <summary>
        /// Задает имя шаблона, и сравнивает его имена в репозитории
        /// </summary>
        /// <param name="name">имя</param>
        /// <param name="needsCopy">Нужно ли копировать то есть добавлять постфикс для имени шаблона</param>
        /// <param name="repository">репозиторий</param>
        public virtual void SetName(string name, bool needsCopy, IEntityRepository repository)
        {
            string copyPostfix = string.Empty;           
            if (needsCopy)
            {
                // The postfix starts with " - ", so a copy of "Office" becomes "Office - "
                // followed by the resource text.
                copyPostfix = string.Format(" - {0}", Resources.TemplateCopyPostfix);
            }

            var copyPostFixWithSpace = copyPostfix;

            string templateName = string.Format("{0}{1}", name.Trim(), copyPostfix);
            // If the name is too long, only its first 239 characters (255 - 16) are kept, trimmed,
            // and then the postfix is added. For example, a 300-character name is cut to 239
            // characters plus the postfix.
            if (templateName.Length > MaxTemplateNewNameLength)
            {
                templateName = string.Format("{0}{1}", name.Substring(0, MaxTemplateNewNameLength - 16).Trim(),
                    copyPostfix);
            }

            // A name that is already taken is an error for a plain rename. For a copy, a counter
            // is added instead.
            if (repository.GetAmountOfTemplatesByName(templateName, Id) > 0)
            {
                // needsCopy decides this on its own, because copyPostFixWithSpace is empty exactly
                // when needsCopy is false.
                if (string.IsNullOrWhiteSpace(copyPostFixWithSpace) && !needsCopy)
                {
                    throw new BusinessRuleException(Resources.TemplateWithNameAlreadyExists);
                }

                // The index is increased before it is first used, so the first candidate is "Name
                // - postfix (2)", then "(3)", and so on. The loop ends only when the repository
                // reports no clash.
                int index = 1;
                do
                {
                    index++;
                    int length = string.Format("{0}{1}", name.Trim(), copyPostfix).Length;
                    if (length > MaxTemplateNewNameLength)
                    {
                        // Here the current candidate is cut, not the original name, and the
                        // counter is added only if the cut name is still taken.
                        templateName = string.Format("{0}{1}", templateName.Substring(0, MaxTemplateNewNameLength - 16).Trim(),
                            copyPostfix);
                        if (repository.GetAmountOfTemplatesByName(templateName, Id) > 0) 
                        {
                            templateName = string.Format("{0} ({1})", templateName, index);
                        }
                    }
                    else 
                    {
                        templateName = string.Format("{0}{1} ({2})", name.Trim(), copyPostfix, index);
                        // This adds a margin for the counter in brackets. If it would pass 255,
                        // the candidate is cut to 239 characters and rebuilt with the same index.
                        if ((templateName.Length + 3 + index.ToString().Length) > MaxTemplateNewNameLength)
                        {
                            templateName = string.Format("{0}{1} ({2})", templateName.Substring(0, MaxTemplateNewNameLength - 16).Trim(), copyPostfix, index);
                        }
                    }

                }
                while (repository.GetAmountOfTemplatesByName(templateName, Id) > 0);
            }

            // The final check runs even when no clash was found, so the name is set only when the
            // repository reports zero matches.
            if (repository.GetAmountOfTemplatesByName(templateName, Id) == 0)
            {
                Name = templateName;
            }
            else
            {
                throw new BusinessRuleException(Resources.TemplateWithNameAlreadyExists);
            }
        }

        /// <summary>
        /// Выполняет валидацию шаблона
        /// </summary>
        /// <returns>Результат валидации</returns>
        public virtual IEnumerable<TemplateValidationResult> Validate()
        {
            TemplateValidator validator = new TemplateValidator();
            // Validation works on a fresh copy parsed from TemplateContent, not on any Template
            // the caller may still be holding.
            return validator.Validate(GetTemplate());
        }
    }
}
