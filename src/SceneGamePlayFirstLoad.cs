using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Destroys its own GameObject when OnHideDone is called; Start and OnPrepeHide do nothing.
/// </summary>
public class SceneGamePlayFirstLoad : MonoBehaviour
{
    public Image imgBlur;

    // Use this for initialization
    void Start()
    {
    }

    public void OnPrepeHide()
    {
    }

    public void OnHideDone()
    {
        Destroy(gameObject);
    }
}
