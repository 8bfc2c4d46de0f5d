namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Linq.Expressions;
    using Contracts;
    using Contracts.QueryObjects;
    using ModelContracts;
    using Core.Extensions;
    using Edm.Entities;

    /// <summary>
    /// Объект представляет собой модель представления вкладки с информацией о DNS-сервере.
    /// </summary>
    public class DnsServerTabViewModel : DnsWinsServerTabViewModel, ITabViewModel
    {
        /// <summary>
        /// DNS может быть активным (если хотя бы один из серверов DNS относится к тому сегменту VipNet сети, с
        /// которым был установлен туннель), а также целевые хосты указанной сети существуют в зоне видимости 
        /// Персонального координатора (то есть туннели с серверами DNS установлены).
        /// </summary>
        private bool canUseResolving;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsServerTabViewModel"/>.
        /// </summary>
        /// <param name="context">
        /// Контекст модели, содержащий объект отображения.
        /// </param>
        public DnsServerTabViewModel(
            IModelContext<Contracts.Dto.BaseDto> context) : base(context, true)
        {
            // The hash string is a fixed key returned by the delegate; it is kept as a literal and
            // not derived from anything in this class.
            DnsWinsCollectionViewModel.GetHashStringDelegate = () => "F2797783-47C4-43B3-9A41-C268EF5D14C4";
            // Resolving counts as possible whenever the stored mode is anything but None, so both
            // Enable and Other start with CanUseResolving true.
            canUseResolving = NetworkNode.DnsResolving != DnsResolving.Unavailable;
            // Every user edit of the server list recomputes whether resolving is available, which
            // may reset DnsResolving through the CanUseResolving setter.
            UserHasChangedCollection += UpdateResolving;
            InitializeServerCollection();
        }

        /// <summary>
        /// Возвращает или задает значение свойства CanUseResolving. Данное значение свойства указывает, может ли 
        /// быть использовано разрешение имен (доступно ли поле UseResolving).
        /// </summary>
        /// <returns>
        /// true - разрешение имен может быть использовано; false - в противном случае.
        /// </returns>
        public bool CanUseResolving
        {
            get
            {
                return this.canUseResolving;
            }

            private set
            {
                if (this.canUseResolving != value)
                {
                    this.canUseResolving = value;
                    // Gaining availability always switches resolving on, and losing it sets None;
                    // the Other value chosen by the user is overwritten here.
                    NetworkNode.DnsResolving = this.canUseResolving ? DnsResolving.Use : DnsResolving.Unavailable;
                    this.Notify("CanUseResolving");
                    // UseResolving reads DnsResolving, which this setter has just changed, so
                    // bindings to it must be refreshed too.
                    this.Notify(() => this.UseResolving);
                }
            }
        }

        /// <summary>
        /// Возвращает или задает значение свойства UseResolving. Данное значение свойства указывает, 
        /// следует ли использовать подключение с серверами DNS, которые относятся к сегменту Vip-Net сети, 
        /// в которой находится узел с установленным Персональным координатором и если целевые хосты 
        /// указанной сети существуют в зоне видимости координатора.
        /// </summary>
        /// <returns>
        /// true - следует использовать подключение с серверами DNS; false - в противном случае.
        /// </returns>
        public bool UseResolving
        {
            get
            {
                return NetworkNode.DnsResolving == DnsResolving.Use;
            }

            set
            {
                // Switching off stores Other rather than None, so CanUseResolving, which treats
                // only None as unavailable, stays true.
                var newValue = value ? DnsResolving.Use : DnsResolving.DoNotUse;
                if (NetworkNode.DnsResolving != newValue)
                {
                    NetworkNode.DnsResolving = newValue;
                    // The dirty mark is added only on a real change, and at most once, because the
                    // list guards against duplicates.
                    this.MarkUseResolvingAsDirty();
                    this.Notify("UseResolving");
                }
            }
        }

        /// <summary>
        /// Gets message of dialog, responsible for adding and removing of dns servers and wins servers.
        /// </summary>
        protected override string ChooseDialogDescription
        {
            get
            {
                return Properties.Resources.ChooseDnsServersDialogDescription;
            }
        }

        /// <summary>
        /// Обработчик события, происходящего при потере фокуса (обычно закрытие выпадающей вкладки с группой).
        /// </summary>
        public void OnLostSelection()
        {
            // Losing the tab writes the list back to the node first, so a later OnSelection
            // rebuilds from the edited servers and not from stale data.
            NetworkNode.DnsServers = this.DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
        }

        /// <summary>
        /// Обработчик события, происходящего при установке фокуса (обычно открытие выпадающей вкладки с группой).
        /// </summary>
        public void OnSelection()
        {
            this.InitializeServerCollection();
        }

        /// <inheritdoc/>
        public override void PrepareToSave()
        {
            // The edited list must reach the node before the base save runs, or the save would
            // persist the previous servers.
            NetworkNode.DnsServers = this.DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
            base.PrepareToSave();
        }

        /// <summary>
        /// Показывает предупреждающее сообщение с кнопками Да и Нет.
        /// </summary>
        /// <param name="caption">Заголовок предупреждения.</param>
        /// <returns>Да если пользователь нажал кнопку "Да", Нет если пользователь нажал кнопку "Нет", Null, если 
        /// пользователь отменил диалог.</returns>
        protected override bool? ShowWarning(string caption)
        {
            return CustomMessageBox.Show(
                Properties.Resources.LinksWithDnsServerUsersWillBeCreatedWarning,
                caption,
                MessageBoxButton.YesNo);
        }

        /// <summary>
        /// Вычисляет, доступно ли разрешение имен.
        /// </summary>
        /// <returns>
        /// True - если разрешение имен доступно; false - в противном случае.
        /// </returns>
        private bool CalcCanUseResolving()
        {
            // Availability depends only on the segment of the first server in the list; the other
            // servers are not examined.
            string segmentName = this.GetSegmentName();
            if (string.IsNullOrEmpty(segmentName))
            {
                // An empty list, or a first server without a segment name, makes resolving
                // unavailable.
                return false;
            }

            var query = new Lantevan.WinNcc.Contracts.QueryObjects.QueryObject(DomainModel.DnsSegment);
            query.Filters.AddProperty("Name", segmentName);
            // Single throws if no segment, or more than one, matches the name, so the segment
            // names are expected to be unique and present.
            var dnsSegment = (Contracts.Dto.DnsSegmentDto)ViewModel.service.GetEntityObjectsByQuery(query).Single();
            return dnsSegment.UseResolving;
        }

        /// <summary>
        /// Возвращает наименование сегмента сети, в котором располагается первый сервер DNS.
        /// </summary>
        /// <returns>
        /// Наименование сегмента сети, в котором располагается первый сервер DNS.
        /// </returns>
        private string GetSegmentName()
        {
            var dnsWinsServerDtos = this.DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
            if (!dnsWinsServerDtos.Any())
            {
                return null;
            }

            // The list order decides which segment is used, so grouping rows inserted by
            // InitializeServerCollection can come first.
            var dnsWinsServerDto = dnsWinsServerDtos.First();
            return dnsWinsServerDto.DnsSegmentName;
        }

        /// <summary>
        /// Инициализирует коллекцию серверов, к которым производится подключение.
        /// </summary>
        private void InitializeServerCollection()
        {
            var dnsWinsServerDtos = new System.Collections.Generic.List<Contracts.Dto.DnsWinsServerDto>();
            // Grouping rows get ids -1, -2, ... so they never collide with the non-negative ids of
            // real servers.
            var counter = 0;
            foreach (var dnsServerDto in this.NetworkNode.DnsServers)
            {
                // Only one grouping row is created for each tunnelled coordinator node, and it is
                // placed before that node's first server.
                if (IsCoordinatorWithTunnel(dnsServerDto) &&
                    !dnsWinsServerDtos.Any(x => x.NetworkNodeId == dnsServerDto.NetworkNodeId && x.IsGroupingCoordinator))
                {
                    dnsWinsServerDtos.Add(CreateGroupingDto(dnsServerDto, --counter));
                }

                dnsWinsServerDtos.Add(dnsServerDto);
            }
            
            // Old loaders are removed before the new one is added, so the rows are not shown twice
            // after repeated OnSelection calls.
            this.DnsWinsCollectionViewModel.RemoveAllDataLoaders();
            this.DnsWinsCollectionViewModel.AddDataLoader(
                new Collections.CommonDataLoaderBasedOnCollection<Contracts.Dto.DnsWinsServerDto>(dnsWinsServerDtos));
            this.DnsWinsCollectionViewModel.ForceUpdate();
        }
        
        /// <summary>
        /// Отмечает поля UseResolving как изменившиеся.
        /// </summary>
        private void MarkUseResolvingAsDirty()
        {
            if (!this.ChangedProperties.Contains("UseResolving"))
            {
                this.ChangedProperties.Add("UseResolving");
            }
        }

        /// <summary>
        /// Обновляет возможность использования разрешения имен.
        /// </summary>
        private void UpdateResolving()
        {
            this.CanUseResolving = this.CalcCanUseResolving();
        }
    }
}
