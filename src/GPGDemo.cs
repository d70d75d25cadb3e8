using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the player's coins, trophies and device id across scenes, and reaches the leaderboard
/// through Social.
/// </summary>
public class GPGDemo : MonoBehaviour
{
    public static GPGDemo Instance;

    public int startingCoins = 500;
    public int coinsValue;
    public int trophyValue;
    public string Unique_Id;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // A new player starts with startingCoins; the trophy count is stored as a string.
        if (!PlayerPrefs.HasKey("Coins"))
        {
            PlayerPrefs.SetInt("Coins", startingCoins);
        }
        coinsValue = PlayerPrefs.GetInt("Coins");
        trophyValue = int.Parse(PlayerPrefs.GetString("Trophy", "0"));
        Unique_Id = SystemInfo.deviceUniqueIdentifier;
    }

    void Start()
    {
        LogIn();
        StartCoroutine(LoadMainScreen());
    }

    // The menu opens once the Facebook sign-in, where there is one, has given the player's id.
    IEnumerator LoadMainScreen()
    {
        while (!FacebookManager.Instance.FaceboolIDGot)
        {
            yield return null;
        }
        LoadingBar.Instance.LoadLevel("MainScreen");
    }

    public void LogIn()
    {
        Social.localUser.Authenticate((bool success) => Debug.Log("Leaderboard login : " + success));
    }

    public void OnShowLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void OnAddScoreToLeaderBorad(long score, string leaderboardId)
    {
        Social.ReportScore(score, leaderboardId, (bool success) => Debug.Log("Score " + score + " reported : " + success));
    }
}
