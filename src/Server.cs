/*
 * JSON shapes for the backend: an authorization payload, and a reply with status, error and a Data
 * block that holds fields from several kinds of reply.
 */
using UnityEngine;

[System.Serializable]
class AuthorizationDetail
{
    public string UniqueId;
    public string FacebookId;
    public string PlayerId;
    public string Name;
    public string DeviceType;
}

[System.Serializable]
class ServerResponse
{
    public string Status;
    public Data Data;
    public string Error;

    public static ServerResponse CreateFromJSON(string inputJson)
    {
        // JsonUtility matches fields by exact name, and keys missing from the JSON leave fields at
        // their defaults.
        return JsonUtility.FromJson<ServerResponse>(inputJson);
    }
 }

[System.Serializable]
class Data
{
    public string UniqueId;
    public string FacebookId;
    public string PlayerId;
    public string Name;
    public string DeviceType;
    public string ToId;
    public string Title;
    public string Message;
    public int Coins;
}
