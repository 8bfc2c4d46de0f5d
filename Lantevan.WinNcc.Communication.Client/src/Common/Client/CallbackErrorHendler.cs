/*
 * Logs each exception WCF passes to it from the callback dispatcher and reports it as handled, so
 * WCF does not abort the session and instance context.
 */
using System.ServiceModel.Dispatcher;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Core;

namespace Common.Client
{
    public class CallbackErrorHendler : IErrorHandler
    {
        public bool HandleError(System.Exception error)
        {
            WinNccLogger.WriteError(error, "UnexpectedError");
            return true;
        }

        public void ProvideFault(System.Exception error, System.ServiceModel.Channels.MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {

        }
    }
}
