/*
 * Specialises the generic link-creation command so that the chooser it opens has network selection
 * switched off, while the base class still builds the view from the source object and query. The
 * attribute registers it by default for linking a division with users.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Создать связи с выключенной возможностью выбора другой сети
    /// </summary>
    /// <typeparam name="TSource">Тип объекта - источника</typeparam>
    /// <typeparam name="TLinkType">Тип объекта - связи</typeparam>
    [DefaultCommand(typeof(DivisionDto), "createLinkBetweenDivisionAndUsers", "usersWhoAreNotLinkedWithDivision",
       AutomationId = "createLinkBetweenDivisionAndUsersToolBarButton",
       Icon = "imgCreateLinkToUser", DisplayIndex = 3,
       GenericCommandArguments = new[] { typeof(DivisionDto), typeof(UserDto) }, ParameterType = CommandParameterType.CollectionSelectedItem, 
       EnabledInReadOnlyMode = false)]
    public class CreateLinkCommandWithDisableNetworkSelector<TSource, TLinkType> : CreateLinkCommand<TSource, TLinkType>
        where TSource : NetworkObjectDto
        where TLinkType : NetworkObjectDto
    {
        /// <summary>
        /// Создать ViewModel
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="query">Запрос</param>
        /// <returns>ViewModel</returns>
        protected override ChooseObjectsViewModel<TLinkType, QueryLinkObject> CreateNetworkNodesView(TSource model, QueryLinkObject query)
        {
            // The base class builds and configures the chooser for the source and query;
            // everything except the network-selection flag stays as the base sets it.
            var view = base.CreateNetworkNodesView(model, query);
            // Set after the base call, so it overrides whatever the base view chose for this flag.
            view.IsNetworkSelectionEnabled = false;
            return view;
        }
    }
}
