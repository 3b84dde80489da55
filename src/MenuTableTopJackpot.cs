/*
 * Singleton that shows or hides a top jackpot button and, when the button is pressed, shows the
 * loading view and requests all top jackpots; a second instance destroys itself in Awake.
 */
using UnityEngine;

public class MenuTableTopJackpot : MonoBehaviour
{
    public GameObject menuItem;

    private static MenuTableTopJackpot instance;
    public static MenuTableTopJackpot Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<MenuTableTopJackpot>();
            }
            return instance;
        }
    }

    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    public void ButtonOpenTopJackpot() {
        UILayerController.Instance.ShowLoading();
        SendRequest.SendGetAllTopJackpot();
    }

    //show menu
    public void Show() {
        menuItem.SetActive(true);
    }

    //hide menu
    public void Hide() {
        menuItem.SetActive(false);
    }
}
