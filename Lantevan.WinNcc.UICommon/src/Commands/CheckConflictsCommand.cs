/*
 * Starts a server-side conflict check and shows the waiting indication from
 * CommandWithWaitingIndication until the matching completion arrives. The order matters: the
 * request id is stored before StartOperation, so later events can be matched to this request. If
 * the service call throws, the busy window is closed and the exception is rethrown.
 */
using System.Collections.Generic;
using System.Windows;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Lantevan.WinNcc.UICommon.Helpers;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class CheckConflictsCommand : CommandWithWaitingIndication
    {
        /// <summary>
        /// The conflict types left out of the check, copied into the request by AddParameters.
        /// </summary>
        protected IEnumerable<ConflictTypeNumber> ConflictsToExclude { get; set; }

        protected override void ExecuteCommand(object parameter)
        {
            if (ClientGlobalParams.IsInterfaceBlocked)
            {
                ShowMessageBoxAboutBlockedUI();
                return;
            }

            CheckConflictsRequest request = new CheckConflictsRequest();
            AddParameters(request);
            // OnEventsOccured in the base class compares incoming events against this id.
            requestId = request.RequestId;
            StartOperation();

            try
            {
                Service.CheckConflicts(request);
            }
            catch
            {
                OnOperationDone();
                throw;
            }
        }

        /// <summary>
        /// A hook that lets subclasses set further request fields. Overrides that still want
        /// exclusions must keep this assignment.
        /// </summary>
        protected virtual void AddParameters(CheckConflictsRequest request)
        {
            request.ConflictsToExclude = ConflictsToExclude;
        }

        protected IEnumerable<ConflictDto> GetConflicts()
        {
            return Service.GetConflicts();
        }
    }
}
