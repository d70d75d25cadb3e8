/*
 * Serializable payloads: a notification between two user ids with a title, message and room, and a
 * coin count for a unique id.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;

[System.Serializable]
class NotificationDetail
{
    public string FromId;
    public string ToId;
    public string Title;
    public string Message;
    public string RoomId;
}

[System.Serializable]
class CoinsUpdateData
{
    public string UniqueId;
    public int Coins;
}
