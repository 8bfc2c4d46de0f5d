/*
 * Lets the user choose a network user as the template for creating many links, along with the
 * kinds of links to take. All choices live in one LinkTemplateType flag set. The index selection
 * writes the user/division part under the All mask, and CreateLinksWithNodes toggles the Node
 * flag; each replaces only the bits under its own mask. When the user/division part changes,
 * BeforeQuerySet swaps the user query's sub-filter so the list keeps only users having a link of
 * the chosen kind, and UpdateQueryFilter marks the list for reload.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Controls;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// ViewModel для выбора шаблона создания множества связей с пользователями сети
    /// </summary>
    public class LinkTemplateSelectionViewModel : ChooseObjectsViewModel<UserDto, QueryObject>
    {
        /// <summary>
        /// The array order fixes the index constants below: entry 0 is users and divisions, 1 is
        /// users and 2 is divisions.
        /// </summary>
        private static readonly string[] templateTypeNames =
        {
            Resources.OfUsersAndDivisions,
            Resources.WithUsers,
            Resources.WithDivisions
        }; 

        public const int TemplateTypeIndexAll = 0;

        public const int TemplateTypeIndexUser = 1;

        public const int TemplateTypeIndexDivision = 2;

        /// <summary>
        /// Records the type the filter was last built for. It starts at the enum default (zero), so
        /// the first BeforeQuerySet rebuilds whenever the current type has any bit under the 0x3
        /// mask.
        /// </summary>
        private LinkTemplateType oldTemplateType;
        private LinkTemplateType templateType;

        public LinkTemplateSelectionViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            ViewModelTemplate = "LinkTemplateSelection";
            SelectionMode = DataGridSelectionMode.Single;
            // Starts with All plus Node, the same value that choosing index 0 leaves in place.
            templateType = LinkTemplateType.All | LinkTemplateType.Node;
            HelpText = Resources.InListTheraAreSpecifiedUsersWhichSetAtLeastOneLinkOfSelectedType;

            RestoreSelectionAfterUpdate = false;
        }

        /// <summary>
        /// Builds the context from the DTO through ContextFactory and delegates to the main
        /// constructor.
        /// </summary>
        public LinkTemplateSelectionViewModel(UserDto model) : this(ContextFactory.GetContextForDto(model)) { }

        /// <summary>
        /// Параметр определяющий создавать ли связи с сетевыми узлами пользователей
        /// </summary>
        public bool CreateLinksWithNodes
        {
            get { return templateType.HasFlag(LinkTemplateType.Node); }
            set
            {
                // False passes no flags, so SetTemplateTypeFlags clears only the Node bits and
                // keeps every other bit.
                LinkTemplateType templateFlags = value
                    ? LinkTemplateType.Node : default(LinkTemplateType);
                SetTemplateTypeFlags(LinkTemplateType.Node, templateFlags);
                Notify(() => TemplateType);
                Notify(() => CreateLinksWithNodes);
            }
        }

        /// <summary>
        /// Тип шаблона создания связей
        /// </summary>
        public LinkTemplateType TemplateType
        {
            get { return templateType; }
            set
            {
                // Replaces the whole flag set, so all three dependent properties are notified and
                // the filter is re-evaluated; BeforeQuerySet still rebuilds only if the masked
                // bits changed.
                templateType = value;
                Notify(() => TemplateType);
                Notify(() => TepmplateTypeSelection);
                Notify(() => CreateLinksWithNodes);
                UpdateQueryFilter();
            }
        }

        /// <summary>
        /// Имена типов шаблонов
        /// </summary>
        public IEnumerable<string> TemplateTypeNames
        {
            get { return templateTypeNames; }
        }

        /// <summary>
        /// Выбранный тип шаблона создания связи (через индекс)
        /// </summary>
        public int TepmplateTypeSelection
        {
            get
            {
                // Only the bits under All count: exactly User gives 1, exactly Division gives 2,
                // and any other combination falls to 0.
                var templateMask = GetTemplateTypeFlags(LinkTemplateType.All);
                switch (templateMask)
                {
                    case LinkTemplateType.User:
                        return TemplateTypeIndexUser;
                    case LinkTemplateType.Division:
                        return TemplateTypeIndexDivision;
                    default:
                        return TemplateTypeIndexAll;
                }
            }
            set
            {
                // Any index other than 1 or 2, including out-of-range values, selects all kinds;
                // bits outside the All mask are kept.
                switch (value)
                {
                    case TemplateTypeIndexUser:
                        SetTemplateTypeFlags(LinkTemplateType.All, LinkTemplateType.User);
                        break;

                    case TemplateTypeIndexDivision:
                        SetTemplateTypeFlags(LinkTemplateType.All, LinkTemplateType.Division);
                        break;

                    default:
                        SetTemplateTypeFlags(LinkTemplateType.All, LinkTemplateType.All);
                        break;
                }
                Notify(() => TemplateType);
                Notify(() => TepmplateTypeSelection); 
                UpdateQueryFilter();
            }
        }

        protected override void BeforeQuerySet(QueryObject query)
        {
            // Skips a null query. It rebuilds only when the bits under 0x3 differ from those of
            // the last rebuild, so repeated calls for the same selection leave the query's
            // sub-filters untouched.
            if (query != null && ((int)oldTemplateType & 0x3) != ((int)templateType &0x3))
            {
                oldTemplateType = templateType;
                // Clears every sub-filter before adding the new one, so afterwards the query
                // carries only this filter.
                query.Filters.SubFiltersList.Clear();

                var filter = new Filter(false, true);
              
                // For users and divisions both flags match, so the one filter asks for
                // HasLinkedUser or HasDivisionLinks, at least one link of either kind.
                if (TemplateType.HasFlag(LinkTemplateType.User))
                {
                    filter["HasLinkedUser"] = true;
                }

                if (TemplateType.HasFlag(LinkTemplateType.Division))
                {
                    filter["HasDivisionLinks"] = true;
                }

                query.Filters.SubFiltersList.Add(filter);
            }
        }

        /// <summary>
        /// Runs the base handling first, then sets the prompt that asks the user to pick users
        /// whose links go into the list.
        /// </summary>
        protected override void NotifyQuerySet()
        {
            base.NotifyQuerySet();
            OperationDescription = Resources.SelectUserLinksOfWhichNeedBeAddedInList;
        }

        private LinkTemplateType GetTemplateTypeFlags(LinkTemplateType mask)
        {
            return templateType & mask;
        }

        private void SetTemplateTypeFlags(LinkTemplateType mask, LinkTemplateType flags)
        {
            // Clears the mask bits, then ORs in flags. For example, with mask All and flags User,
            // every bit under All except User is dropped, while bits outside All stay.
            templateType = (templateType & ~mask) | flags;
        }

        private void UpdateQueryFilter()
        {
            // Does nothing before the data loader has a query; otherwise it applies the filter
            // update to the current query and flags the list for reload.
            if (QueryOfDefaultDataLoader != null)
            {
                BeforeQuerySet(QueryOfDefaultDataLoader);
                NeedsRefresh = true;
            }
        }
    }
}
