/*
 * Watches connectivity for the whole app as one instance that survives scene loads. From Start it
 * requests checkAddress about once a second. A request error, or a call to
 * PhotonDisconnectedCallback, sets noConnectionDetected and builds the failure canvas from the
 * InternetFailureHandler prefab. That flag stops further requests, and a non-null instanceCanvas
 * keeps the canvas from being built twice. Neither value is reset in this code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Check_Network : MonoBehaviour
{
    public static Check_Network Instance;
    public GameObject InternetFailureHandler;

    public bool noConnectionDetected;

    public GameObject RetryButton;
    public GameObject QuitButton;
    public GameObject QuitButton_MiddlePos;

    public GameObject instanceCanvas;

    public GameObject warningText;
    public GameObject warningTextShadow;

    public GameObject objectHolder;

    public string checkAddress = "http://google.com";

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
        }

        // Screen dimming is turned off while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }


    // Start is called before the first frame update
    void Start()
    {
        // The method is invoked by its name as a string, so renaming check stops the repeat
        // without a compile error; the first call comes after 0.1 s, then one every second.
        InvokeRepeating("check", 0.1f, 1f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void check()
    {
        // Once a failure is seen, the repeat still fires but starts no new request.
        if (!noConnectionDetected)
        {
            
            StartCoroutine(checkInternetConnection());
        }
           

    }

    IEnumerator checkInternetConnection()
    {

        WWW www = new WWW(checkAddress);
        // This waits for the request to finish, and any non-null error counts as no connection.
        yield return www;
        if (www.error != null)
        {
            noConnectionDetected = true;
            

            // The null check keeps repeated failures from stacking up canvases.
            if (instanceCanvas == null)
            {
                instanceCanvas = Instantiate(InternetFailureHandler);
                instanceCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

                // Each lookup needs the exact child name under Panel; if one is missing, Find
                // returns null and the next call throws.
                objectHolder = instanceCanvas.transform.Find("Panel").gameObject;
                RetryButton = objectHolder.transform.Find("RetryButton").gameObject;
                QuitButton = objectHolder.transform.Find("QuitButton").gameObject;
                QuitButton_MiddlePos = objectHolder.transform.Find("QuitButton_MiddlePos").gameObject;
                warningText = objectHolder.transform.Find("WarningText").gameObject;
                warningTextShadow = objectHolder.transform.Find("WarningTextShadow").gameObject;
                warningText.GetComponent<Text>().text = "No internet connection!!";
                warningTextShadow.GetComponent<Text>().text = "No internet connection!!";

                // On the splash scene Retry and Quit keep the prefab's active state; in any other
                // scene both are shown.
                if (SceneManager.GetActiveScene().name != "SplashScreen")
                {
                    RetryButton.SetActive(true);
                    QuitButton.SetActive(true);

                }
            }
        }
        // Reached on success and failure alike, so the request is always released.
        www.Dispose();
    }

    
    /// <summary>
    /// Same canvas setup as a failed check, but with a server message and both buttons shown in
    /// every scene; if a canvas already exists, its text is left as it was.
    /// </summary>
    public void PhotonDisconnectedCallback()
    {
        noConnectionDetected = true;
        Debug.Log("PhotonDisconnectedCallback called");
        if (instanceCanvas == null )
        {
            instanceCanvas = Instantiate(InternetFailureHandler);
            instanceCanvas.GetComponent<Canvas>().worldCamera = Camera.main;

            objectHolder = instanceCanvas.transform.Find("Panel").gameObject;
            RetryButton = objectHolder.transform.Find("RetryButton").gameObject;
            QuitButton = objectHolder.transform.Find("QuitButton").gameObject;
            QuitButton_MiddlePos = objectHolder.transform.Find("QuitButton_MiddlePos").gameObject;
            warningText = objectHolder.transform.Find("WarningText").gameObject;
            warningTextShadow = objectHolder.transform.Find("WarningTextShadow").gameObject;
            warningText.GetComponent<Text>().text = "Disconnected from Server!!";
            warningTextShadow.GetComponent<Text>().text = "Disconnected from Server!!";

            RetryButton.SetActive(true);
            QuitButton.SetActive(true);

        }

        
    }
}
