/*
 * Sets up the account and connection, prints every "update_device_state" notice, then runs the
 * MultiDeviceManager singleton through two own devices arriving, a chat being forwarded, login
 * ticks, a message from a device, one device leaving and the other being aged past the timeout.
 */
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using SyncfusionWinForms;
using SyncfusionWinForms.ChatMsgManager;
using SyncfusionWinForms.Model;
using System;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // SendDeviceLogin builds its JIDs from these values, so they must be set before any
            // tick.
            Applicate.MyAccount = new Account { userId = "me" };
            xmpp.Connection.Server = "im.test";
            xmpp.Connection.Resource = "pc";
            // A static method has no instance to register with, so typeof(Program) serves as the
            // recipient.
            Messenger.Default.Register<string>(typeof(Program), "update_device_state", device => Console.WriteLine("update_device_state: " + device));
            MultiDeviceManager manager = MultiDeviceManager.Instance;
            manager.IsEnable = true;
            manager.ChangeDeviceState(new Message { From = "me@im.test/android" });
            manager.ChangeDeviceState(new Message { From = "me@im.test/ios" });
            Console.WriteLine("android online: " + manager.IsDeviceLine("android"));
            manager.ForwardMessage(new Message { From = "you@im.test/pc", Type = MessageType.chat, Body = "hi" }, "im.test");
            manager.SendLoginMessage(null, null);
            manager.SendLoginMessage(null, null);
            manager.ReceDeviceMessage(new MessageObject { content = "from my phone" }, new Message { From = "me@im.test/android" });
            manager.ChangeDeviceState(new Message { From = "me@im.test/ios" }, false);
            // This moves android's stored time 300001 seconds back, the age the tests treat as
            // timed out, so the next tick drops it and the count prints 0.
            manager.allDevice["android"] -= 300001;
            manager.SendLoginMessage(null, null);
            Console.WriteLine("devices left: " + manager.allDevice.Count);
        }
    }
}
