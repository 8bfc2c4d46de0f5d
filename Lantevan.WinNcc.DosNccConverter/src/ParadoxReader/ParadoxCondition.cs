/*
 * Abstract record filter: IsDataOk tests a data record; IsIndexPossible tests an index record
 * together with its successor.
 */
namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
    public abstract class ParadoxCondition
    {
        public abstract bool IsDataOk(ParadoxRecord dataRec);

        public abstract bool IsIndexPossible(ParadoxRecord indexRec, ParadoxRecord nextRec);
    }
}
