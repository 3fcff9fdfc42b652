/*
 * Starts the Firebase connection and value fetch. After three seconds it initializes Google Play
 * Games and loads the main menu scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScript : MonoBehaviour {

    void Start ()
    {
        FirebaseController.instance.Connect2Firebase();
        SimpleFirebaseUnity.Firebase root = FirebaseController.instance.GetRoot();
        FirebaseController.instance.GetValue(root);
        StartCoroutine(_Switch2MainScene());
	}

    IEnumerator _Switch2MainScene()
    {
        yield return new WaitForSeconds(3.0f);
        GPGSController.instance.InitializeGooglePlayGames();
        SceneManager.LoadScene("MainMenu");
    }
}
