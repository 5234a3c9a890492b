/*
 * Shares one connection for all sends. SendDeviceLogin joins userId and Server into the bare JID
 * and sends a normal message from this resource to that JID.
 */
using agsXMPP;
using agsXMPP.protocol.client;

namespace SyncfusionWinForms.ChatMsgManager
{
    public static class xmpp
    {
        public static XmppClientConnection Connection { get; } = new XmppClientConnection();

        public static void SendXmppMsg(Message message)
        {
            Connection.Send(message);
        }

        public static void SendDeviceLogin()
        {
            string bareJid = Applicate.MyAccount.userId + "@" + Connection.Server;
            SendXmppMsg(new Message { Type = MessageType.normal, From = bareJid + "/" + Connection.Resource, To = bareJid });
        }
    }
}
