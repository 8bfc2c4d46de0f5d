using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления вкладки WINS серверов.
    /// </summary>
    public class WinsServerTabViewModel : DnsWinsServerTabViewModel, ITabViewModel
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WinsServerTabViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст окна.</param>
        public WinsServerTabViewModel(IModelContext<BaseDto> context)
            : base(context, false)
        {
            InitializeServerCollection();

            // Fixed hash string for this collection.
            DnsWinsCollectionViewModel.GetHashStringDelegate = () => "F2797783-46C4-43B3-9A42-C268EF5D14C4";
        }

        /// <summary>
        /// Получает описание для диалога выбора WINS серверов.
        /// </summary>
        protected override string ChooseDialogDescription
        {
            get 
            {
                return Resources.ChooseWinsServersDialogDescription;
            }
        }

        /// <inheritdoc />
        public void OnLostSelection()
        {
            // Leaving the tab writes the edited list back to the node, so other tabs see the
            // current servers.
            NetworkNode.WinsServers = DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
        }

        /// <inheritdoc />
        public void OnSelection()
        {
            // Rebuilt on each selection to pick up changes made elsewhere to the node's WINS list.
            InitializeServerCollection();
        }

        /// <summary>
        /// Выполняет все необходимые действия перед сохранением пользовательского узла.
        /// </summary>
        public override void PrepareToSave()
        {
            // The list is copied back to the node before the base save logic runs, so it saves the
            // current entries.
            NetworkNode.WinsServers = DnsWinsCollectionViewModel.GetDnsWinsServerDtos().ToList();
            base.PrepareToSave();
        }

        /// <summary>
        /// Отображает диалоговое окно, в котором пользователю предлагается принять решение об автоматическом создании пользователей.
        /// </summary>
        /// <param name="caption">Заголовок диалогового окна.</param>
        /// <returns>
        /// Значение, указывающее на выбор пользователя.
        /// </returns>
        protected override bool? ShowWarning(string caption)
        {
            return CustomMessageBox.Show(Resources.LinksWithWinsServerUsersWillBeCreatedWarning, caption, MessageBoxButton.YesNo);
        }

        /// <summary>
        /// Инициализация коллекции серверов
        /// </summary>
        private void InitializeServerCollection()
        {
            var convertedList = new List<DnsWinsServerDto>();
            // Grouping rows get negative ids counting down (-1, -2, ...), so they stay apart from
            // the real entries.
            int id = 0;
            foreach (var dnsServerDto in NetworkNode.WinsServers)
            {
                // Если сервер является координатором и с ним установлен туннель, нужно добавить его как группу для отображения в автоматически создаваемых пользователях.
                if (IsCoordinatorWithTunnel(dnsServerDto)) 
                {
                    // Проверяем были ли уже группы добавлены или создавать новые.
                    if (convertedList.FirstOrDefault(x => x.NetworkNodeId == dnsServerDto.NetworkNodeId && x.IsGroupingCoordinator) == null) 
                    {
                        convertedList.Add(CreateGroupingDto(dnsServerDto, --id));
                    }
                }

                convertedList.Add(dnsServerDto);
            }

            // Loaders are replaced, not added, so repeated initialization does not duplicate rows.
            DnsWinsCollectionViewModel.RemoveAllDataLoaders();
            DnsWinsCollectionViewModel.AddDataLoader(new CommonDataLoaderBasedOnCollection<DnsWinsServerDto>(convertedList));
            DnsWinsCollectionViewModel.ForceUpdate();
        }
    }
}
