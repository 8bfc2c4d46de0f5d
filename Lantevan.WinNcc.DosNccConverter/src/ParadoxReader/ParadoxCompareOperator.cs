/*
 * Lists the six comparison operators available for Paradox value comparisons.
 */
namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
    public enum ParadoxCompareOperator
    {
        Less,
        LessOrEqual,
        Equal,
        GreaterOrEqual,
        Greater,
        NotEqual
    }
}
