/*
 * Holds the shared state and display logic for view models that show a link between a parent
 * object and another network object. PostProcessModel stores the parent's id as ContextId, and
 * subclasses supply the far end through GetLinkedObjectId. IsOwnNetworkLink compares the network
 * ids of both ends and gates the status text and the attention flag, both of which are derived
 * from the proxy's LinkStatus. SetLinkStatus writes a new status to the proxy and raises
 * notifications for every property that depends on it.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Базовый класс для ViewModel-ей связей
    /// </summary>
    public abstract class BaseLinkViewModel : ItemInListViewModel, ILinkViewModel
    {
        /// <summary>
        /// Resolves the DTO's context through ContextFactory and then continues in the
        /// context-based constructor.
        /// </summary>
        protected BaseLinkViewModel(BaseDto model) : this(ContextFactory.GetContextForDto(model))
        {
        }

        protected BaseLinkViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Id родительского контекста
        /// </summary>
        public int ContextId
        {
            // Keeps its default of 0 until PostProcessModel sets it, so link properties read
            // before then look up id 0.
            get;
            protected set;
        }

        /// <summary>
        /// Сетевые объекты в разных сетях
        /// </summary>
        public bool IsLinkStatusAttention
        {
            get
            {
                // True only for a cross-network link that is enabled on one side alone. A link
                // proposed by the trusted network (EnabledInTrustedNetwork) or not yet confirmed
                // by it (EnabledInOwnNetwork) is flagged, while Enabled or any disabled status is
                // not.
                return !IsOwnNetworkLink &&
                       (LinkStatus == LinkStatus.EnabledInTrustedNetwork ||
                        LinkStatus == LinkStatus.EnabledInOwnNetwork);
            }
        }

        /// <summary>
        /// Сетевые объекты в своей сети
        /// </summary>
        public virtual bool IsOwnNetworkLink
        {
            get
            {
                // Both contexts are fetched on every read, so this property, and LinkStatusText
                // and IsLinkStatusAttention which call it, each go through ContextFactory twice.
                var modelContext = ContextFactory.GetContext(ContextId, DomainModel.NetworkObject);
                var linkedModelContext = ContextFactory.GetContext(LinkedObjectId, DomainModel.NetworkObject);
                return modelContext.Proxy.NetworkId == linkedModelContext.Proxy.NetworkId;
            }
        }

        /// <summary>
        /// Статус связи
        /// </summary>
        [Column("ConnectionState", TemplateName = "LinkStatusTemplate")]
        public LinkStatus LinkStatus
        {
            get { return Proxy.LinkStatus; }
        }

        /// <summary>
        /// Статус связанного объекта в строковом представлении
        /// </summary>
        public string LinkStatusText
        {
            get
            {
                // Links inside the own network show no status text; the status mapping below
                // applies only to links between networks.
                if (IsOwnNetworkLink)
                {
                    return string.Empty;
                }

                switch (LinkStatus)
                {
                    case LinkStatus.NotSet:
                        return Resources.NotSet2;

                    case LinkStatus.Enabled:
                        return Resources.Confirmed;

                    case LinkStatus.EnabledInTrustedNetwork:
                        return Resources.ProposedByTrustedNetwork;

                    case LinkStatus.EnabledInOwnNetwork:
                        return Resources.NotConfirmedByTrustedNetwork;

                    case LinkStatus.DisabledInOwnNetwork:
                        return Resources.ForbiddenByOwnNetwork;

                    case LinkStatus.DisabledInTrustedNetwork:
                        return Resources.ForbiddenByTrustedNetwork;

                    // Any status value not listed above maps to a fixed placeholder string.
                    default:
                        return "???";
                }
            }
        }

        public int LinkedObjectId
        {
            get { return GetLinkedObjectId(); }
        }

        protected abstract int GetLinkedObjectId();

        /// <summary>
        /// Proxy is dynamic, so members such as LinkStatus and NetworkId are bound at run time.
        /// </summary>
        public dynamic Proxy
        {
            get { return Context.Proxy; }
        }

        public virtual bool HasTechnicalReason { get; set; }

        /// <summary>
        /// Задать ленивое заполнение данных, можно переопределить, если надо сделать особую логику лениво заполняемых данных
        /// </summary>
        /// <param name="parentContext">контекст, чьим дочерним элементом является данный</param>
        public sealed override void PostProcessModel(BaseDto parentContext)
        {
            // The method is sealed, so every subclass records the parent id here; NotifyAll then
            // refreshes the bindings that depend on ContextId.
            ContextId = parentContext.Id;

            NotifyAll();
        }

        /// <summary>
        /// Установить статус связи связанного объекта сетевого взаимодействия
        /// </summary>
        /// <param name="status">Статус связи</param>
        public void SetLinkStatus(LinkStatus status)
        {
            // Besides the three properties of this class, the last three notifications are raised
            // by name because those properties are not declared here.
            Proxy.LinkStatus = status;

            this.Notify(() => LinkStatusText);
            this.Notify(() => IsLinkStatusAttention);
            this.Notify(() => LinkStatus);
            Notify("LinkStatusesString");
            Notify("LinkStatusesFullString");
            Notify("LinkHasMoreThanOneStatus");
        }
    }
}
