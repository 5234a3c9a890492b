/*
 * Tracks this account's other logged-in devices, keyed by the XMPP resource of messages sent from
 * the user's own account, with the time each was last seen. ChangeDeviceState adds, refreshes or
 * removes entries, and a repeating timer drops entries that have gone stale and periodically sends
 * a device-login message. Each change to the set is broadcast on the MvvmLight messenger under
 * "update_device_state". While IsEnable is set and any device is known, ForwardMessage copies chat
 * messages to every listed device.
 */
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using SyncfusionWinForms.ChatMsgManager;
using SyncfusionWinForms.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Timers;

namespace SyncfusionWinForms
{
    public class MultiDeviceManager
    {
        /// <summary>
        /// Maps a device resource to the time it was last seen, as returned by
        /// TimeUtils.CurrentIntTime.
        /// </summary>
        public ConcurrentDictionary<string, int> allDevice = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// Entries whose last-seen time lags the current time by more than this, in CurrentIntTime
        /// units, are removed on the next timer tick.
        /// </summary>
        private const int OUT_TIME = 300000;

        private System.Timers.Timer MessageLooper;


        private MultiDeviceManager() 
        {
            MessageLooper = new System.Timers.Timer();
            // 150000 ms, so with the toggle in SendLoginMessage a device login goes out at most
            // every 300000 ms.
            MessageLooper.Interval = 150000;
            //为发送计时器设置事件   
            MessageLooper.Elapsed += new ElapsedEventHandler(SendLoginMessage);
            MessageLooper.AutoReset = true;
            MessageLooper.Enabled = false;
            // Start sets Enabled back to true, so ticks begin at construction and run on
            // thread-pool threads.
            MessageLooper.Start();
        }

        public bool IsEnable { get; set; }
        static MultiDeviceManager _instance;
        public static MultiDeviceManager Instance
        {
            get
            {
                // The single instance is created on first access.
                return _instance ?? (_instance = new MultiDeviceManager());
            }
        }


        internal void ChangeDeviceState(Message xmppMsg,bool isLine=true)
        {
            string myDevice = GetMyDevice(xmppMsg);
            if (UIUtils.IsNull(myDevice))
                return;
            // These resources are skipped and never tracked.
            if("pc".Equals(myDevice)|| "youjob".Equals(myDevice))
                return;
            if (isLine)
            {
                if (!allDevice.ContainsKey(myDevice))
                {
                    LogUtils.Log("设备上线----------------------->：" + myDevice);
                    allDevice.TryAdd(myDevice, TimeUtils.CurrentIntTime());
                    Messenger.Default.Send<string>(myDevice, "update_device_state");
                }
                else
                {
                    // A known device only has its timestamp refreshed, without a notification.
                    allDevice[myDevice] = TimeUtils.CurrentIntTime();
                }
            }
            else
            {
                if (allDevice.ContainsKey(myDevice))
                {
                    LogUtils.Log("设备离线----------------------->：" + myDevice);
                    allDevice.TryRemove(myDevice, out _);
                    Messenger.Default.Send<string>(myDevice, "update_device_state");
                }
            }
        }

        private string GetMyDevice(Message xmppMsg)
        {
            // Only messages from the user's own id count; any other sender yields "", which the
            // caller skips.
            if (Applicate.MyAccount.userId.Equals(xmppMsg.From.User))
            {
                if (UIUtils.IsNull(xmppMsg.From.Resource))
                    return "";
                else
                    return xmppMsg.From.Resource;
            }
            return "";
        }

        bool isSendLogin;
        /// <summary>
        /// 登录消息
        /// </summary>
        public void SendLoginMessage(object source, ElapsedEventArgs e)
        {
            //清除超时设备
            bool isNotify = false;
            int now = TimeUtils.CurrentIntTime();
            // Iterates over a copy so that removing timed-out devices does not change the
            // dictionary being enumerated.
            foreach (var item in new List<KeyValuePair<string, int>>(allDevice))
            {
                if (now - item.Value > OUT_TIME)
                {
                    isNotify = true;
                    // This overload removes the entry only if its value still matches the
                    // snapshot, so a device refreshed meanwhile is kept.
                    allDevice.TryRemove(item);
                }
            }
            if (isNotify)
            {
                // An empty payload is sent because several devices may have been dropped at once.
                Messenger.Default.Send<string>("", "update_device_state");
            }

            // Example with devices present: tick one sets the flag, tick two sends the login and
            // clears it, tick three sets it again.
            if (!IsEnable||allDevice.Count == 0)
            {
                //清除
                isSendLogin = false;
            }
            else if (isSendLogin)
            {
                isSendLogin = false;
                xmpp.SendDeviceLogin();
            }
            else
            {
                isSendLogin = true;
            }
            
        }

        internal void ForwardMessage(Message message,string domain)
        {
            if(MessageType.chat!= message.Type)
                return;
            if (!IsEnable || allDevice.Count == 0)
            {
                return;
            }
            foreach (var item in allDevice)
            {
                // The same message object is readdressed on each pass, so after the loop To holds
                // the last device's address.
                message.To = Applicate.MyAccount.userId+"@" + domain+"/"+ item.Key;
                LogUtils.Log("转发消息给---->"+item.Key);
                xmpp.SendXmppMsg(message);
            }
        }

        internal void ReceDeviceMessage(MessageObject chatMessage, Message xmppMsg)
        {
            LogUtils.Log("收到其他设备的消息： " + chatMessage.content);
        }

        public bool IsDeviceLine(string device)
        {
            // True only for a device seen within OUT_TIME and not yet reported offline.
            return allDevice.ContainsKey(device);
        }
    }
}
