// Stand-in for push notifications: the device id, and delivery to the running game of what the
// stand-in server has queued for this device, asked for once a second of game time.
using System;
using System.Collections.Generic;
using System.Text.Json;
using EngineStandIn;
using UnityEngine;

namespace PushNotifications
{
    public class Notification
    {
        public string Title;
        public string Message;
        public Dictionary<string, string> Data = new Dictionary<string, string>();
    }

    public static class PushService
    {
        public static string DeviceId => SystemInfo.deviceUniqueIdentifier;
        static Action<Notification> opened;
        static string serverUrl;
        static WWW asking;
        static float next;

        static PushService()
        {
            Host.FrameUpdate += Poll;
            Host.Resetting += () => { opened = null; asking = null; };
        }

        /// <summary>Starts delivery; each notification that arrives is handed to the handler as opened.</summary>
        public static void Init(string server, Action<Notification> onOpened)
        {
            serverUrl = server;
            opened = onOpened;
            next = Time.time;
        }

        static void Poll()
        {
            if (opened == null) return;
            if (asking != null && asking.isDone)
            {
                if (asking.error == null)
                    foreach (Notification n in JsonSerializer.Deserialize<List<Notification>>(asking.text, new JsonSerializerOptions { IncludeFields = true }))
                        opened(n);
                asking = null;
            }
            if (asking == null && Time.time >= next)
            {
                next = Time.time + 1f;
                asking = new WWW(serverUrl + "push/poll?device=" + Uri.EscapeDataString(DeviceId));
            }
        }
    }
}
