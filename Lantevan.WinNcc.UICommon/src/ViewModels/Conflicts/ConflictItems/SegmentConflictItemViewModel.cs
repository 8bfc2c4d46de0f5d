namespace Lantevan.WinNcc.UICommon.ViewModels.Conflicts.ConflictItems
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.Dto;
    using static Lantevan.WinNcc.Core.SerializerHelper;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Элемент конфликта, который содержит информацию о конфликте с сетевыми сегманетами в СВН.
    /// </summary>
    public class SegmentConflictItemViewModel : ConflictItemViewModel
    {
        #region fields

        private IList<ConflictItemViewModel> segments;

        #endregion

        #region constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SegmentConflictItemViewModel"/>.
        /// </summary>
        /// <param name="conflictType">Тип конфликта.</param>
        /// <param name="participants">Участники конфликта.</param>
        /// <param name="segmentObjects">Сетевые сагменты.</param>
        public SegmentConflictItemViewModel(ConflictTypeDto conflictType, IEnumerable<ParticipantDto> participants, string segmentObjects)
            : base(conflictType, participants)
        {
            // The list is filled completely first and then assigned once, so Segments raises a
            // single change notification.
            var internalSegmentsList = new List<ConflictItemViewModel>();

            // convert xml string to list of participants enumerables
            var segments = DataContractSerializer.Deserialize<IEnumerable<IEnumerable<ParticipantDto>>>(segmentObjects, null).ToList();

            // Segments are numbered from 1 in the order they were deserialized. The first inner
            // list is shown as segment 1.
            for (var i = 0; i < segments.Count; i++)
            {
                // Each segment becomes a conflict item with no conflict type; it exists only to
                // group that segment's participants under a name.
                internalSegmentsList.Add(
                    new ConflictItemViewModel(null, segments[i])
                        {
                            Name = string.Format(
                                Resources.SegmentWithNumber,
                                i + 1)
                        });
            }

            this.Segments = internalSegmentsList;
        }

        #endregion

        #region properties

        /// <summary>
        /// Список с сетевыми сементами, с конфликтующими элементами.
        /// </summary>
        public IList<ConflictItemViewModel> Segments
        {
            get
            {
                return this.segments;
            }

            set
            {
                this.segments = value;
                // The property name passed here must stay the same as the property's name, or
                // bound views will not refresh.
                this.Notify("Segments");
            }
        }

        #endregion
    }
}
