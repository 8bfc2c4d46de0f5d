/*
 * Names the stages of a data load: startup, begin, end, cancel and error.
 */
namespace Lantevan.WinNcc.UICommon
{
    public enum DataLoaderEventType
    {
        Startup,
        BeginLoad,
        EndLoad,
        CancelLoad,
        ErrorLoad
    }
}
