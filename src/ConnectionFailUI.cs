/*
 * Handles the buttons on the connection-failure screen. Retry destroys the objects of the existing
 * manager singletons and reloads the splash scene, and quit exits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ConnectionFailUI : MonoBehaviour
{

    public void OnRetryLoginClick()
    {


        // Each manager is destroyed only when its Instance exists, so a retry before any of them
        // was created does not throw.
        if (NetworkManager.Instance != null)
        {
            Destroy(NetworkManager.Instance.gameObject);
        }

        if (GPGDemo.Instance != null)
        {
            Destroy(GPGDemo.Instance.gameObject);
        }

        if (NotificationManager.Instance != null)
        {
            Destroy(NotificationManager.Instance.gameObject);
        }

        if (FacebookManager.Instance != null)
        {
            Destroy(FacebookManager.Instance.gameObject);
        }

        SceneManager.LoadScene("SplashScreen");
        // LoadScene only takes effect on a later frame, so these lines still run and reset the
        // shared Check_Network buttons and flag.
        Check_Network.Instance.RetryButton.SetActive(false);
        Check_Network.Instance.QuitButton.SetActive(false);
        Check_Network.Instance.noConnectionDetected = false;

    }

    public void OnQuitClick()
    {
        Debug.Log("Quiting ");
        Application.Quit();
    }
}
