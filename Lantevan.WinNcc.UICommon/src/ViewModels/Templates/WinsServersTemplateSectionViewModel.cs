using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    /// <summary>
    /// Представляет модель представления для секции серверов WINS в шаблоне. 
    /// </summary>
    public sealed class WinsServersTemplateSectionViewModel : DnsWinsServersTemplateSectionViewModel, ITabViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WinsServersTemplateSectionViewModel"/>. 
        /// </summary>
        public WinsServersTemplateSectionViewModel(ContextForTemplateSection context)
            : base(context, false)
        {
            // A fixed hash string keeps the collection's identity stable across rebuilds, so
            // refreshes are matched to this section rather than recomputed from content.
            DnsWinsCollectionViewModel.GetHashStringDelegate = () => "1214808C-2794-4AD8-9207-C9A64E2CD7C7";
            ViewModelTemplate = "WinsServerSectionTemplate";
            Description = Resources.WinsServers;
            Name = Resources.WinsServers;
            InitializeServerCollection(context);
        }

        /// <summary>Получает или задает удалять ли все данные </summary>
        public bool RemoveAllData
        {
            get { return Context.Value.RemoveOldData; }
            set
            {
                // Comparing first means IsDirty and the change notice are raised only on a real
                // change, not on every binding write.
                if (Context.Value.RemoveOldData != value)
                {
                    Context.Value.RemoveOldData = value;
                    IsDirty = true;
                    Notify(() => RemoveAllData);
                }
            }
        }

        /// <summary>
        /// Получает значение заголовка для окна добавляения серверов Wins
        /// </summary>
        protected override string ChooseDialogDescription
        {
            get { return Resources.ChooseWinsServersDialogDescription; }
        }

        /// <summary>
        /// Метод, вызываемый после потери выделения (получения фокуса в общем понимании этого слова).
        /// </summary>
        public void OnLostSelection()
        {
            ((ContextForTemplateSection)(object)Context).WinsServers = DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
        }

        /// <summary>
        /// Обработчик события, вызываемый после того, как выделение на это свойство перешла.
        /// </summary>
        public void OnSelection()
        {
            // Reselecting the tab rebuilds the grouped list from the context, which
            // OnLostSelection refreshed when the tab was left.
            InitializeServerCollection(((ContextForTemplateSection)(object)Context));
        }

        /// <summary>
        /// Подготавливает шаблон к сохранению в сервисе.
        /// </summary>
        public override void PrepareToSave()
        {
            // The base preparation runs first; the WINS list is then overwritten from the visible
            // rows.
            base.PrepareToSave();

            ((ContextForTemplateSection)(object)Context).WinsServers =
                DnsWinsCollectionViewModel.FilteredObjects.Select(x => x.Context.Value)
                    .OfType<DnsWinsServerDto>()
                    .Where(x => !x.IsGroupingCoordinator)
                    .ToList();
        }

        /// <summary>
        /// Обработчик события о изменении коллекции серверов WINS. 
        /// </summary>
        protected override void DnsWinsCollectionChanged()
        {
        }

        /// <summary>
        /// Показывает предупреждающее сообщение при создании связей, если это необходимо.
        /// </summary>
        /// <param name="caption">Заголовок окна сообщения.</param>
        /// <returns>true, если можно продолжить операцию, false, иначе.</returns>
        protected override bool? ShowWarning(string caption)
        {
            return
                CustomMessageBox.Show(
                    Resources.LinksWithWinsServerUsersWillBeCreatedWarningForTemplates,
                    caption,
                    MessageBoxButton.YesNo);
        }

        /// <summary>
        /// Инициализирует коллекцию серверов.
        /// </summary>
        /// <param name="context">Контекст модели данных.</param>
        private void InitializeServerCollection(ContextForTemplateSection context)
        {
            var servers = new List<DnsWinsServerDto>();

            // The ids are computed once for the whole list and looked up per node, so every WINS
            // entry's node must have an entry in this map.
            var winsGroupIds = GetFakeWinsDnsGroupIds(context.WinsServers);
            foreach (var winsServerDto in context.WinsServers)
            {
                if (winsServerDto.Type == DomainModel.WinsServer && !string.IsNullOrWhiteSpace(winsServerDto.Address))
                {
                    // Only one grouping row is made per node: the first WINS server with an
                    // address on a node adds the header, and later servers on that node reuse it.
                    if (servers.FirstOrDefault(x => x.NetworkNodeId == winsServerDto.NetworkNodeId && x.IsGroupingCoordinator) == null)
                    {
                        servers.Add(CreateGroupingDto(winsServerDto, winsGroupIds[winsServerDto.NetworkNodeId]));
                    }
                }

                // Every server is kept, including non-WINS ones and those with a blank address;
                // only the header depends on the filter above.
                servers.Add(winsServerDto);
            }
            // Old loaders are removed first so the rebuilt list replaces the previous rows instead
            // of being added to them.
            DnsWinsCollectionViewModel.RemoveAllDataLoaders();
            DnsWinsCollectionViewModel.AddDataLoader(new UICommon.Collections.CommonDataLoaderBasedOnCollection<DnsWinsServerDto>(servers));
            DnsWinsCollectionViewModel.ForceUpdate();
        }
    }
}
