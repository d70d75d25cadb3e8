/*
 * Shows a progress bar while a scene loads in the background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingBar : MonoBehaviour {

    public static LoadingBar Instance;
    public GameObject loadingBar;

    public Image fillImage;
    public Text loadingProgressText;

    public void Awake()
    {
        Instance = this;
    }

    public void LoadLevel(string levelName)
    {
        loadingBar.SetActive(true);
        StartCoroutine(LoadingBarProgress(levelName));

       
    }

    IEnumerator LoadingBarProgress(string levelName)
    {

        AsyncOperation operation = SceneManager.LoadSceneAsync(levelName);

        while (!operation.isDone)
        {
            // Unity reports load progress only up to 0.9 before it activates the scene, so
            // dividing by 0.9 spreads it over 0 to 1. For example, 0.45 becomes 0.5 and shows as
            // 50%.
            float progress = Mathf.Clamp01(operation.progress / .9f);

            fillImage.fillAmount = progress;
            Debug.Log(progress);

            loadingProgressText.text = (progress*100f)+"%";

            yield return null;
        }
    }
}
