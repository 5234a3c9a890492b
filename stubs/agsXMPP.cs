// Stand-in for the agsXMPP library, which no package registry serves: only the members that this
// project calls. The connection has no server behind it; Send writes each stanza to the console.
using agsXMPP.protocol.client;
using System;
using System.Xml.Linq;

namespace agsXMPP
{
    public class Jid
    {
        public Jid(string jid)
        {
            int slash = jid.IndexOf('/');
            if (slash >= 0)
            {
                Resource = jid.Substring(slash + 1);
                jid = jid.Substring(0, slash);
            }
            int at = jid.IndexOf('@');
            User = at >= 0 ? jid.Substring(0, at) : null;
            Server = jid.Substring(at + 1);
        }

        public string User { get; }
        public string Server { get; }
        public string Resource { get; }

        public static implicit operator Jid(string jid)
        {
            return new Jid(jid);
        }

        public override string ToString()
        {
            return (User == null ? "" : User + "@") + Server + (Resource == null ? "" : "/" + Resource);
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
        groupchat,
        headline,
        error
    }

    public class Message
    {
        public Jid From;
        public Jid To;
        public MessageType Type;
        public string Body;
    }
}
