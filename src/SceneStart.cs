using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneStart : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        
    }

    IEnumerator LoadYourAsyncScene()
    {
        // The Application loads the Scene in the background as the current Scene runs.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("GamePlay");

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// LoadSceneAsync defaults to single mode, so GamePlay replaces the current scene when loading
    /// completes.
    /// </summary>
    public void OneShowDone()
    {
        StartCoroutine(LoadYourAsyncScene());
    }
}
