namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Пара идентификаторов координаторов, для которой строится конфликт
    /// (строка результата процедур [Ncc].[usp_CheckConflict*]).
    /// </summary>
    public class CoordinatorIDsForConflict
    {
        /// <summary>
        /// Идентификатор первого координатора.
        /// </summary>
        public int Coordinator1ID { get; set; }

        /// <summary>
        /// Идентификатор второго координатора.
        /// </summary>
        public int Coordinator2ID { get; set; }

        /// <summary>
        /// Пары равны, если совпадают оба идентификатора (Distinct отбрасывает повторы).
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CoordinatorIDsForConflict;
            return other != null && other.Coordinator1ID == Coordinator1ID && other.Coordinator2ID == Coordinator2ID;
        }

        public override int GetHashCode()
        {
            return (Coordinator1ID * 397) ^ Coordinator2ID;
        }
    }
}
