/*
 * Shows one digging tile or chest. ShowReward marks it open, fires the animator trigger for its
 * outcome and prints the amount. The board reads isOpen to choose tiles for the automatic reveal.
 * ClearUI returns the tile to its idle, clickable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILSlotDaoVangType1Item : MonoBehaviour
{
    public Animator anim;
    public Button btItem;
    public Text txtValue;
    public GameObject gText;
    public bool isOpen;

    public void ShowReward(double money, BonusItemType type)
    {
        isOpen = true;
        PlayAnim(type);
        // Zero, which is passed for keys and unopened chests, leaves the text blank instead of
        // printing 0.
        if (money > 0)
        {
            txtValue.text = Common.ConvertStringMoney(money);
        }
        else
        {
            txtValue.text = string.Empty;
        }
    }

    public void PlayAnim(BonusItemType type)
    {
        switch (type)
        {
            case BonusItemType.KEY:
                anim.SetTrigger("key");
                break;
            case BonusItemType.CHEST:
                anim.SetTrigger("chest");
                break;
            case BonusItemType.NORNAL:
                anim.SetTrigger("normal");
                break;
            case BonusItemType.OPEN_CHEST:
                anim.SetTrigger("chestopen");
                break;
            case BonusItemType.OPEN_CHEST_FAKE:
                anim.SetTrigger("chestopenfake");
                break;
            case BonusItemType.CHEST_OPENED:
                anim.SetTrigger("chestopened");
                break;
            // IDLE, and any value without its own case, falls back to the idle trigger.
            default:
                anim.SetTrigger("idle");
                break;
        }
    }

    public enum BonusItemType
    {
        IDLE,
        KEY,
        CHEST,
        NORNAL,
        OPEN_CHEST,
        OPEN_CHEST_FAKE,
        CHEST_OPENED,
    }

    public void ClearUI()
    {
        btItem.enabled = true;
        PlayAnim(BonusItemType.IDLE);
        gText.SetActive(false); 
        // Resetting isOpen makes the tile a candidate again for the automatic reveal.
        isOpen = false;
    }
}
