/*
 * Shows the logo screen, muting its sound when the Music setting is 0, then loads SplashScreen
 * after a wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoScreenManager : MonoBehaviour {
    public float delayForSplash;
    public AudioSource logoSoundSource;

    private void Awake()
    {
        if(PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music")==0)
        {
            logoSoundSource.mute = true;
        }
        StartCoroutine(LoadSplashScreen(delayForSplash));

    }

    IEnumerator LoadSplashScreen(float delay)
    {
        // The wait is set to 5 seconds here, whatever delayForSplash holds.
        delay = 5;
       yield return new WaitForSeconds(delay);

       SceneManager.LoadSceneAsync("SplashScreen");
    }
}
