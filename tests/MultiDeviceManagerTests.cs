/*
 * Tests the MultiDeviceManager singleton through its shared state. xUnit builds a new instance for
 * each test, and the constructor resets the account, connection, device map, Messenger and console
 * each time. Sends are checked by parsing the console, because the connection writes each stanza
 * there as one line of XML. Notices collects the payload of each "update_device_state" message.
 */
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using SyncfusionWinForms;
using SyncfusionWinForms.ChatMsgManager;
using SyncfusionWinForms.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    public class MultiDeviceManagerTests
    {
        private readonly MultiDeviceManager manager = MultiDeviceManager.Instance;
        private readonly List<string> notices = new List<string>();
        private readonly StringWriter console = new StringWriter();

        public MultiDeviceManagerTests()
        {
            Applicate.MyAccount = new Account { userId = "me" };
            xmpp.Connection.Server = "im.test";
            xmpp.Connection.Resource = "pc";
            // The singleton keeps its device map between tests, so each test starts from an empty
            // map.
            manager.allDevice.Clear();
            manager.IsEnable = true;
            // Reset drops the registrations made by earlier test instances, so only this test's
            // list receives notices.
            Messenger.Reset();
            Messenger.Default.Register<string>(this, "update_device_state", notices.Add);
            Console.SetOut(console);
        }

        private static Message From(string jid, MessageType type = MessageType.chat)
        {
            return new Message { From = jid, Type = type };
        }

        private List<XElement> Sent()
        {
            // Only lines starting with "<" are stanzas; log lines are skipped.
            return console.ToString().Split('\n').Where(line => line.StartsWith("<")).Select(XElement.Parse).ToList();
        }

        [Fact]
        public void ChangeDeviceStateTracksOwnDevices()
        {
            manager.ChangeDeviceState(From("me@im.test/android"));
            Assert.True(manager.IsDeviceLine("android"));
            // Setting the time to 1 lets the next assertion see that a repeated presence refreshes
            // the timestamp.
            manager.allDevice["android"] = 1;
            manager.ChangeDeviceState(From("me@im.test/android"));
            Assert.True(manager.allDevice["android"] > 1);
            manager.ChangeDeviceState(From("me@im.test/android"), false);
            Assert.False(manager.IsDeviceLine("android"));
            // There are two notices, one for the arrival and one for the departure; the refresh
            // raises none.
            Assert.Equal(new[] { "android", "android" }, notices);

            // All of these are expected to be ignored: this client's own resource pc, the resource
            // youjob, another user's JID and a bare JID with no resource.
            foreach (string jid in new[] { "me@im.test/pc", "me@im.test/youjob", "you@im.test/ios", "me@im.test" })
            {
                manager.ChangeDeviceState(From(jid));
            }
            Assert.Empty(manager.allDevice);
        }

        [Fact]
        public void ForwardMessageSendsChatToEachDevice()
        {
            // Nothing may be sent when no devices are tracked, for a groupchat message, or while
            // the manager is disabled.
            manager.ForwardMessage(From("you@im.test/pc"), "im.test");
            manager.allDevice["android"] = 1;
            manager.allDevice["ios"] = 1;
            manager.ForwardMessage(From("you@im.test/pc", MessageType.groupchat), "im.test");
            manager.IsEnable = false;
            manager.ForwardMessage(From("you@im.test/pc"), "im.test");
            Assert.Empty(Sent());

            manager.IsEnable = true;
            manager.ForwardMessage(From("you@im.test/pc"), "im.test");
            // One chat goes to each device, addressed as the own bare JID plus the device
            // resource. The recipients are sorted because the map's order is not fixed.
            Assert.Equal(new[] { "me@im.test/android", "me@im.test/ios" }, Sent().Select(sent => (string)sent.Attribute("to")).OrderBy(to => to));

            // A background thread adds and removes tv while forwarding enumerates the map. The
            // test passes only if no call throws during this overlap.
            Task changes = Task.Run(() =>
            {
                for (int i = 0; i < 10000; i++)
                {
                    manager.ChangeDeviceState(From("me@im.test/tv"), i % 2 == 0);
                }
            });
            while (!changes.IsCompleted)
            {
                manager.ForwardMessage(From("you@im.test/pc"), "im.test");
            }
        }

        [Fact]
        public void SendLoginMessageDropsTimedOutDevicesAndSendsLoginEverySecondTick()
        {
            // Gives "old" an age of 300001 seconds, which counts as timed out, while android is
            // fresh.
            manager.allDevice["old"] = TimeUtils.CurrentIntTime() - 300001;
            manager.allDevice["android"] = TimeUtils.CurrentIntTime();
            manager.IsEnable = false;
            for (int tick = 0; tick < 3; tick++)
            {
                manager.SendLoginMessage(null, null);
            }
            // Even while disabled, a tick drops the timed-out device. That raises a single notice
            // with an empty payload across all three ticks.
            Assert.Equal(new[] { "" }, notices);
            Assert.Equal(new[] { "android" }, manager.allDevice.Keys);

            manager.IsEnable = true;
            manager.SendLoginMessage(null, null);
            // After enabling, the first tick sends nothing and the next two send exactly one
            // login.
            Assert.Empty(Sent());
            manager.SendLoginMessage(null, null);
            manager.SendLoginMessage(null, null);
            XElement login = Assert.Single(Sent());
            // These values come from SendDeviceLogin with the account "me", server "im.test" and
            // resource "pc".
            Assert.Equal("me@im.test/pc", (string)login.Attribute("from"));
            Assert.Equal("me@im.test", (string)login.Attribute("to"));
            Assert.Equal("normal", (string)login.Attribute("type"));
        }

        [Fact]
        public void ReceDeviceMessageLogsTheContent()
        {
            manager.ReceDeviceMessage(new MessageObject { content = "hello" }, From("me@im.test/android"));
            // The log line must hold the content after its fixed prefix.
            Assert.Contains("收到其他设备的消息： hello", console.ToString());
        }
    }
}
