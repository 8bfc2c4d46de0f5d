/*
 * Builds the list of conflict items for a conflicts view from conflict DTOs and answers severity
 * questions about that list. InitConflicts runs the lazy GetConflicts iterator, which folds some
 * conflict types into one item each, drops duplicated role-choice conflicts and merges
 * participants of repeated types. It then sorts the items by severity and stores them as an array
 * through the Conflicts setter. The Has* properties query that stored list, so they need
 * InitConflicts or the setter to have run first. A static helper separately maps DTOs to the ids
 * of nodes that take part in blocking conflicts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts
{
    public class ConflictsViewModel : ViewModel
    {
        /// <summary>
        /// Severities counted as blocking by GetNodesIdsWithBlockingConflict; Information is not in
        /// the list, so it does not block.
        /// </summary>
        private static readonly List<ConflictSeverity> blockingConflictSeverities = new List<ConflictSeverity>
                                                                                        {
                                                                                            ConflictSeverity.Error,
                                                                                            ConflictSeverity.Warning
                                                                                        };

        private IEnumerable<ConflictItemViewModel> conflicts;

        /// <summary>
        /// Protected, so only subclasses create instances; they can override the two Get* hooks
        /// below.
        /// </summary>
        protected ConflictsViewModel()
        {
            ViewModelTemplate = "ConflictsTemplate";
        }

        public IEnumerable<ConflictItemViewModel> Conflicts
        {
            get
            {
                return conflicts;
            }
            set
            {
                conflicts = value;
                // Only "Conflicts" is passed to Notify; the Has* and message properties are
                // computed on read and get no notification of their own.
                Notify("Conflicts");
            }
        }

        public bool HasErrorConflicts
        {
            get
            {
                // Any throws on a null sequence, so this and the other Has* checks need Conflicts
                // to be set first.
                return Conflicts.Any(conflict => conflict.ConflictSeverity == ConflictSeverity.Error);
            }
        }

        public string OperationExplanation
        {
            get
            {
                return GetOperationExplanation();
            }
        }

        public string OperationMessage
        {
            get
            {
                return GetOperationMessage();
            }
        }

        protected bool HasIncompleteConflicts
        {
            get
            {
                // True when at least one Warning or Information item exists, whether or not there
                // are Error items.
                return HasWarningConflicts || HasInformationConflicts;
            }
        }

        protected bool HasWarningConflicts
        {
            get
            {
                return Conflicts.Any(conflict => conflict.ConflictSeverity == ConflictSeverity.Warning);
            }
        }

        protected bool HasInformationConflicts
        {
            get
            {
                return Conflicts.Any(conflict => conflict.ConflictSeverity == ConflictSeverity.Information);
            }
        }

        /// <summary>Возвращает идентификаторы узлов, имеющих блокирующий конфликт, переданный в качестве аргумента</summary>
        /// <param name="conflicts">Конфликты</param>
        public static IEnumerable<int> GetNodesIdsWithBlockingConflict(IEnumerable<ConflictDto> conflicts)
        {
            // Flattens to one (conflict type, participant id) pair per participant, so a node in
            // three conflicts yields three pairs.
            var participants = conflicts.SelectMany(x => x.Participants, (conflictDto, participantDto) => new { conflictDto.ConflictType, NetworkNodeId = participantDto.Id });
            // Grouping by node id keeps each node once: it is returned if any of its conflicts has
            // an Error or Warning severity, even when its other conflicts do not.
            return 
                participants.GroupBy(x => x.NetworkNodeId, x => x.ConflictType)
                    .Where(x => x.Any(n => blockingConflictSeverities.Contains(n.ConflictSeverity)))
                    .Select(x => x.Key);
        }

        public void InitConflicts(IEnumerable<ConflictDto> conflictCollection)
        {
            IEnumerable<ConflictItemViewModel> conflicts = GetConflicts(conflictCollection);
            // ToArray runs the lazy iterator once, so the Has* checks do not rebuild items each
            // time. OrderByDescending compares the severity enum values and is stable, so items of
            // equal severity keep the order GetConflicts produced.
            Conflicts = conflicts.OrderByDescending(conflict => conflict.ConflictSeverity).ToArray();
        }

        /// <summary>
        /// Default for the overridable hook; the base class supplies no text and returns null.
        /// </summary>
        protected virtual string GetOperationExplanation()
        {
            return null;
        }

        protected virtual string GetOperationMessage()
        {
            return null;
        }

        private IEnumerable<ConflictItemViewModel> GetConflicts(IEnumerable<ConflictDto> conflictCollection)
        {
            // Only the first UnlinkedSegments conflict becomes an item; any later ones are
            // ignored.
            var segmentConflict = conflictCollection.FirstOrDefault(x => x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.UnlinkedSegments);
            if (segmentConflict != null)
            {
                yield return new SegmentConflictItemViewModel(
                    segmentConflict.ConflictType,
                    segmentConflict.Participants,
                    segmentConflict.Properties);
            }

            // As with segments, only the first LicenseExpired conflict is used.
            var licenseExpireConflict = conflictCollection.FirstOrDefault(x => x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.LicenseExpired);
            if (licenseExpireConflict != null)
            {
                yield return new LicenseExpireConflictItemViewModel(
                    licenseExpireConflict.ConflictType,
                    licenseExpireConflict.Participants,
                    licenseExpireConflict.Properties);
            }

            // Materialised because the two filters and Except below enumerate it again.
            var basicRoleConflictCollection = conflictCollection.Where(x => x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.NetworkNodeBasicRoleCount || x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.NetworkNodeBasicRoleChoice || x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.NetworkNodeBasicRoleType).ToList();
            var basicRoleConflicts = basicRoleConflictCollection.Where(x => x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.NetworkNodeBasicRoleType);
            // A role-choice conflict is dropped when a role-type conflict has an equal Properties
            // string. Example: Choice "5" and Type "5" give a single item for Type with 5.
            var fakeRoleTypeConflicts = basicRoleConflictCollection.Where(x => x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.NetworkNodeBasicRoleChoice && basicRoleConflicts.FirstOrDefault(y => y.Properties == x.Properties) != null).ToList();
            // Except also removes duplicates that are equal under the default comparison.
            var separatedBasicRoleConflicts = basicRoleConflictCollection.Except(fakeRoleTypeConflicts);
            foreach (var basicRoleConflict in separatedBasicRoleConflicts)
            {
                yield return new RoleConflictItemViewModel(
                    basicRoleConflict.ConflictType,
                    null,
                    Int32.Parse(basicRoleConflict.Properties));
            }

            var linkedNodesConflicts = conflictCollection.Where(x =>
                x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.LinkedAbonentsSource
                || x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.LinkedAbonentsTarget
                || x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.LinkedGateMediaType
                || x.ConflictType.ConflictTypeNumber == ConflictTypeNumber.LinkedGateGroup)
                .GroupBy(item => item.ConflictType.ConflictTypeNumber, item2 => item2);
            // A linked-node type yields an item only when exactly one conflict of that type
            // exists; groups of two or more produce nothing.
            foreach (var viewModels in linkedNodesConflicts)
            {
                if (viewModels.Count() == 1)
                {
                    var conflictDto = viewModels.First();
                    yield return new LinkedNodesItemViewModel(
                        conflictDto.ConflictType,
                        conflictDto.Participants,
                        conflictDto.Properties);
                }
            }

            // Covers every type that the branches above do not handle, grouped by type number.
            var anotherConflicts = conflictCollection.Where(x =>
                x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.NetworkNodeBasicRoleCount
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.NetworkNodeBasicRoleChoice
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.NetworkNodeBasicRoleType
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.LinkedAbonentsSource
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.LinkedAbonentsTarget
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.UnlinkedSegments
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.LicenseExpired
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.LinkedGateMediaType
                && x.ConflictType.ConflictTypeNumber != ConflictTypeNumber.LinkedGateGroup)
                .GroupBy(item => item.ConflictType.ConflictTypeNumber, item2 => item2);

            foreach (var viewModels in anotherConflicts)
            {
                if (viewModels.Count() == 1)
                {
                    var conflictDto = viewModels.First();
                    yield return new ConflictItemViewModel(
                        conflictDto.ConflictType,
                        conflictDto.Participants);
                }
                else 
                {
                    // Several conflicts of one type become one item that uses the first conflict's
                    // type and concatenates all their participants, with no duplicate removal.
                    yield return new ConflictItemViewModel(
                        viewModels.First().ConflictType,
                        viewModels.SelectMany(item => item.Participants));    
                }
            }
        }
    }
}
