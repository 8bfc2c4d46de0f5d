/*
 * Adds two headers to every outgoing request before it is sent: the client SessionId and the
 * ServerSessionId that login stored in SessionInfo.Current. Nothing is read from replies, so no
 * correlation state is returned.
 */
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Common.Client;

namespace Lantevan.WinNcc.Common.Client
{
    public class MessageInspector : IClientMessageInspector
    {
        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            MessageHeader mh = MessageHeader.CreateHeader("SessionId", "lantevan", SessionInfo.Current.SessionId);
            request.Headers.Add(mh);
            mh = MessageHeader.CreateHeader("ServerSessionId", "lantevan", SessionInfo.Current.ServerSessionId);
            request.Headers.Add(mh);
            return null;
        }
    }
}
