/*
 * Shows a single card face. Init stores the id, fills the text and image fields through
 * SpriteController, fires the showCard animation trigger and then starts the layer's
 * LatBaiComplete coroutine.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardGameCaoThap : MonoBehaviour
{
    public Text txtId;
    public Text txtType;
    public Text txtTypeRight, txtTypeUnder;
    public Image imgIcon;
    public Image imgBg;
    public LGameCaoThap layer;
    int id;
    public Animator anim;
    public void Init(int id)
    {
        this.id = id;
        LoadCard(id);
        anim.SetTrigger("showCard");
        // The coroutine runs on this MonoBehaviour, so it stops if this object is deactivated or
        // destroyed.
        StartCoroutine(layer.LatBaiComplete());
    }
    public void ComplateCard()
    {
        
    }
    public void LoadCard(int id)
    {
        SpriteController.Instance.GetSpriteCardById(id, ref txtId, ref txtTypeRight, ref txtTypeUnder, ref txtType, ref imgIcon, ref imgBg);
    }

    public void SetWait()
    {
        anim.SetTrigger("wait");
    }

    public void SetIdle()
    {
        anim.SetTrigger("idle");
    }
}
