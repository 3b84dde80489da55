/*
 * Shows a loading overlay by activating its game object and hides it by deactivating it.
 */
using UnityEngine;
using System.Collections;

public class LLoading : UILayer
{
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
    }

    public void ShowLoading(bool autoHide)
    {
        gameObject.SetActive(true);

        // With autoHide, the overlay asks UILayerController to hide loading after 60 seconds.
        if (autoHide)
            StartCoroutine(WaitToHideLoading());
    }

    public void HideLoading()
    {
        XODebug.LogWarning("Close Loading");
        // Stopping all coroutines cancels a pending auto-hide, so it cannot fire after a later
        // show.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    public static IEnumerator WaitToHideLoading()
    {
        yield return new WaitForSeconds(60);
        UILayerController.Instance.HideLoading();
    }
}
