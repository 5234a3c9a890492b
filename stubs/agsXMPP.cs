// Stand-in for the agsXMPP library, which no package registry serves: only the members that this
// project calls. The connection has no server behind it; Send writes each stanza to the console.
using agsXMPP.protocol.client;
using System;
using System.Xml.Linq;

namespace agsXMPP
{
    public class Jid
    {
        private readonly string jid;

        public Jid(string jid)
        {
            this.jid = jid;
        }

        public string User
        {
            get { return jid.Contains('@') ? jid.Substring(0, jid.IndexOf('@')) : null; }
        }

        public string Resource
        {
            get { return jid.Contains('/') ? jid.Substring(jid.IndexOf('/') + 1) : null; }
        }

        public static implicit operator Jid(string jid)
        {
            return new Jid(jid);
        }

        public override string ToString()
        {
            return jid;
        }
    }

    public class XmppClientConnection
    {
        public string Server { get; set; }
        public string Resource { get; set; }

        public void Send(Message message)
        {
            Console.WriteLine(new XElement("message",
                message.From == null ? null : new XAttribute("from", message.From),
                message.To == null ? null : new XAttribute("to", message.To),
                new XAttribute("type", message.Type),
                message.Body == null ? null : new XElement("body", message.Body)).ToString(SaveOptions.DisableFormatting));
        }
    }
}

namespace agsXMPP.protocol.client
{
    public enum MessageType
    {
        normal,
        chat,
        groupchat
    }

    public class Message
    {
        public Jid From;
        public Jid To;
        public MessageType Type;
        public string Body;
    }
}
