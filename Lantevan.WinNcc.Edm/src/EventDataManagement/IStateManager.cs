/*
 * Contract for a state manager that processes the changes of a unit of work, then runs post-save
 * handlers when they exist.
 */
namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System;

    public interface IStateManager2
    {
        bool HasPostSaveHandlers { get; }
        StateManagerMode Mode { get; }
        void ProcessChanges(UnitOfWork unitOfWork);
        void ProcessPostSaveHandlers(UnitOfWork unitOfWork);
    }

    [Flags]
    public enum StateManagerMode
    {
        KeyInfo = 0x01,
        NetworkExport = 0x02,
        AppliedTask = 0x04,
        /// <summary>
        /// 0xFF ^ 0xF8 gives 0x07, so All equals KeyInfo | NetworkExport | AppliedTask.
        /// </summary>
        All = 0xFF ^ 0xF8
    }
}
