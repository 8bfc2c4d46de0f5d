namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Edm.Entities;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    using Properties;

    /// <summary>
    /// Вью-модель для секции серверов DNS.
    /// </summary>
    public sealed class DnsServersTemplateSectionViewModel : DnsWinsServersTemplateSectionViewModel, ITabViewModel
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsServersTemplateSectionViewModel"/> class.
        /// </summary>
        /// <param name="context">Контекст для секции шаблона</param>
        public DnsServersTemplateSectionViewModel(ContextForTemplateSection context)
            : base(context, true)
        {
            // The collection's hash string is a fixed GUID literal, so it is the same for every
            // instance of this section.
            DnsWinsCollectionViewModel.GetHashStringDelegate = () => "E9F9B16A-A370-40E5-BFD3-9EDE5C45BBDD";

            ViewModelTemplate = "DnsServerSectionTemplate";
            Description = Resources.DnsServers;
            Name = Resources.DnsServers;
            // Stored servers are replaced on save rather than merged, so a removed server does not
            // survive in the template.
            Section.RemoveOldData = true;
            CanUseResolving = true;

            // Grouping rows are built from context.DnsServers, so the context must already hold
            // the section's servers when this runs.
            InitializeServerCollection(context);
        }

        #endregion

        /// <summary>
        /// Флаг, позволяющий использование разрешения имен
        /// </summary>
        public bool CanUseResolving { get; private set; }

        /// <summary>
        /// Использовать разрешение имен
        /// </summary>
        public bool UseResolving
        {
            get
            {
                // Both No and None read as false, so the checkbox cannot tell "switched off" apart
                // from "not available".
                return Section.Resolving == DnsResolving.Use;
            }

            set
            {
                var newValue = value ? DnsResolving.Use : DnsResolving.DoNotUse;
                // Setting the current value again leaves IsDirty untouched and raises no
                // notification.
                if (Section.Resolving == newValue)
                {
                    return;
                }

                Section.Resolving = newValue;
                IsDirty = true;
                Notify("UseResolving");
            }
        }

        /// <summary>
        /// Gets текст описания диалога выбора серверов
        /// </summary>
        protected override string ChooseDialogDescription
        {
            get
            {
                return Resources.ChooseDnsServersDialogDescription;
            }
        }

        /// <summary>
        /// Gets секция настройки
        /// </summary>
        private DnsServersSection Section
        {
            get
            {
                return Context.Value as DnsServersSection;
            }
        }

        /// <summary>
        /// Сохраняет текущие значения списка.
        /// </summary>
        public void OnLostSelection()
        {
            ((ContextForTemplateSection)Context).DnsServers = DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
        }

        public void OnSelection()
        {
            // Rebuilds from the context rather than the list on screen, so the list must have been
            // written back into the context by OnLostSelection first.
            this.InitializeServerCollection((ContextForTemplateSection)Context);
        }

        /// <summary>
        /// Подготавливает данные для сохранения.
        /// </summary>
        public override void PrepareToSave()
        {
            // The base runs first; only then is the context list replaced with the filtered rows.
            base.PrepareToSave();

            ((ContextForTemplateSection)Context).DnsServers = DnsWinsCollectionViewModel.FilteredObjects.Select(x => x.Context.Value)
                .OfType<DnsWinsServerDto>()
                .Where(x => x.IsGroupingCoordinator == false)
                .ToList();
        }

        /// <summary>
        /// Действия после того, как список серверов изменился.
        /// </summary>
        protected override void DnsWinsCollectionChanged()
        {
            var calcCanUseResolving = CalcCanUseResolving();
            if (CanUseResolving != calcCanUseResolving)
            {
                // Resolving is reset only when availability flips: it becomes Yes when resolving
                // becomes possible and None when it is lost. If availability stays the same, the
                // user's Yes/No choice is kept.
                Section.Resolving = calcCanUseResolving ? DnsResolving.Use : DnsResolving.Unavailable;
            }

            CanUseResolving = calcCanUseResolving;
            // Both properties are notified every time, because UseResolving may have changed
            // through Section.Resolving without passing through its own setter.
            Notify("CanUseResolving");
            Notify("UseResolving");
        }

        /// <summary>
        /// Показать предупреждение.
        /// </summary>
        /// <param name="caption">Заголовок</param>
        /// <returns>Оутпут</returns>
        protected override bool? ShowWarning(string caption)
        {
            return CustomMessageBox.Show(
                Resources.LinksWithDnsServerUsersWillBeCreatedWarningForTemplates,
                caption,
                System.Windows.MessageBoxButton.YesNo);
        }

        /// <summary>
        /// Проверить, что все сервера из одного сегмента
        /// </summary>
        /// <returns>Все ли сервера в одном сегменте</returns>
        private bool AllServersInSameSegment()
        {
            var dnsWinsServerDtos = this.DnsWinsCollectionViewModel.GetDnsWinsServerDtos();
            if (!dnsWinsServerDtos.Any())
            {
                // An empty list gives false, so the First() call in GetSegmentName never runs on
                // an empty list.
                return false;
            }

            // Servers with no segment name are ignored. For example, segments "A", "", "A" give
            // one distinct name, so the result is true.
            return dnsWinsServerDtos.Where(x => !string.IsNullOrEmpty(x.DnsSegmentName))
                       .Select(x => x.DnsSegmentName)
                       .Distinct()
                       .Count() == 1;
        }

        /// <summary>
        /// Рассчитать CanUseResolving
        /// </summary>
        /// <returns>Может использоваться разрешение имён</returns>
        private bool CalcCanUseResolving()
        {
            if (!AllServersInSameSegment())
            {
                return false;
            }

            // Все сервера в одном сегменте
            string segmentName = GetSegmentName();

            // Сегмента может не быть
            if (string.IsNullOrEmpty(segmentName))
            {
                // The list has servers, but the first one has no segment name, so there is no
                // segment to look up.
                return false;
            }

            // The segment's own UseResolving flag decides the result, so all servers sharing the
            // segment is required but not enough.
            var query = new QueryObject(DomainModel.DnsSegment);
            query.Filters.AddProperty("Name", segmentName);

            // Single() throws unless the query returns exactly one segment with this name.
            var segment = (DnsSegmentDto)ViewModel.service.GetEntityObjectsByQuery(query).Single();
            return segment.UseResolving;
        }

        /// <summary>
        /// Brings the Name of the segment from the first server in the list.
        /// </summary>
        /// <returns>The name of the segment.</returns>
        private string GetSegmentName()
        {
            // Only called after AllServersInSameSegment returned true, so the list is not empty
            // here.
            var firstOrDefault = this.DnsWinsCollectionViewModel.GetDnsWinsServerDtos().First();
            return firstOrDefault.DnsSegmentName;
        }

        /// <summary>
        /// Инициализирует коллекцию серверов.
        /// </summary>
        /// <param name="context">Контекст</param>
        private void InitializeServerCollection(ContextForTemplateSection context)
        {
            var newList = new List<DnsWinsServerDto>();

            // in memory fake nethods to give Group ID to all servers
            var ids = GetFakeWinsDnsGroupIds(context.DnsServers);

            foreach (var dnsServerDto in context.DnsServers)
            {
                // Only coordinator and end-point servers with a non-blank address get a grouping
                // row.
                if (dnsServerDto.Type == DomainModel.Coordinator || dnsServerDto.Type == DomainModel.Endpoint)
                {
                    if (!string.IsNullOrWhiteSpace(dnsServerDto.Address))
                    {
                        // At most one grouping row is added per network node, however many of its
                        // servers appear.
                        if (
                            newList.FirstOrDefault(
                                x => x.NetworkNodeId == dnsServerDto.NetworkNodeId && x.IsGroupingCoordinator) == null)
                        {
                            // ids must contain an entry for every NetworkNodeId of these servers;
                            // otherwise the indexer throws.
                            newList.Add(this.CreateGroupingDto(dnsServerDto, ids[dnsServerDto.NetworkNodeId]));
                        }
                    }
                }

                // The grouping row goes just before the node's first server, and every server row
                // is still added.
                newList.Add(dnsServerDto);
            }

            // Existing loaders are removed first so that repeated calls do not load the servers
            // twice.
            this.DnsWinsCollectionViewModel.RemoveAllDataLoaders();
            this.DnsWinsCollectionViewModel.AddDataLoader(
                new CommonDataLoaderBasedOnCollection<DnsWinsServerDto>(newList));
            this.DnsWinsCollectionViewModel.ForceUpdate();
        }
    }
}
