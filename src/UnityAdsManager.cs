using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the video ads; a video asked for from the shop pays 15 coins once it has been watched.
/// </summary>
public class UnityAdsManager : MonoBehaviour
{
    public static UnityAdsManager Instance;

    public string gameId = "1234567";
    public string placementId = "rewardedVideo";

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
        Advertisement.Initialize(gameId);
    }

    public void ShowAd()
    {
        if (Advertisement.IsReady(placementId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show(placementId, options);
        }
        else
        {
            Debug.Log("Ad not ready");
        }
    }

    void HandleShowResult(ShowResult result)
    {
        Debug.Log("Ad result : " + result);
        // "viewVideoAds" is 1 only for the shop's video, so the ad after a match gives nothing.
        if (result == ShowResult.Finished && PlayerPrefs.GetInt("viewVideoAds") == 1)
        {
            GPGDemo.Instance.coinsValue += 15;
            PlayerPrefs.SetInt("Coins", GPGDemo.Instance.coinsValue);
            StartCoroutine(NotificationManager.Instance.UpdateCoins(GPGDemo.Instance.Unique_Id, GPGDemo.Instance.coinsValue));
            if (ObjectManager.Instance != null)
            {
                ObjectManager.Instance.coinsCount.text = "" + GPGDemo.Instance.coinsValue;
            }
            PlayerPrefs.DeleteKey("viewVideoAds");
        }
    }
}
