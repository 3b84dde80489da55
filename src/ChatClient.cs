/*
 * Shows a chat message in txtChat and hides the object again 1.5 seconds after the latest Init
 * call.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatClient : MonoBehaviour
{
    public Text txtChat;

    #region ---------------**** ACTION ****---------------
    public void Init(string data)
    {
        if (gameObject.activeSelf)
        {
            StopCoroutine(CoolDown());
        }

        // Deactivating the object stops any running CoolDown coroutine, so each new message gets a
        // full 1.5 seconds.
        gameObject.SetActive(false);
        txtChat.text = data;
        gameObject.SetActive(true);

        StartCoroutine(CoolDown());
    }

    System.Collections.IEnumerator CoolDown()
    {
        yield return new WaitForSeconds(1.5f);
        gameObject.SetActive(false);
    }
    #endregion
}
