/*
 * Runs a pick-a-bag digging round. Init stores the server result and bet, then starts an auto-pick
 * countdown. Each click or countdown expiry opens one bag through a coroutine, and once
 * result.pickme bags are open the rest show fake amounts and the layer closes.
 * UILSlotDaoVangType2Item plays one bag's reward animation and reveals one child amount per
 * OnShowChild call, while the layer's coroutine waits on that item's index before going on. Every
 * button is off while a bag opens, so a click cannot start a second opening. HideLayer runs the
 * finish callback and resets every bag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LSlotDaoVangType2 : UILayer
{
    [Header("--------------------------------------------------")]
    [Space(40)]
    [Header("CONFIG")]
    public AudioClip _SoundOpenItem;
    public AudioClip _SoundOpenChest;

    [Space(20)]
    public List<UILSlotDaoVangType2Item> uiItems;
    [Space(10)]
    public XOCountDown xoCountDown;
    [Space(10)]
    public float timeAutoDigg;
    public float timeWaitHideItem;
    public float timeWaitEnableButton;
    [Space(10)]
    public int[] valueFakes;

    /// <summary>
    /// pickMeBean is read by count, so it needs at least pickme entries.
    /// </summary>
    private ESSlotType2DiggingBean result;
    private UILSlotDaoVangType2Item uiItemSlected;
    private Action OnFinishCallback;
    /// <summary>
    /// Number of bags opened this round; it indexes result.pickMeBean and blocks further picks once
    /// it reaches result.pickme.
    /// </summary>
    private int count;
    private int betValue;

    public override void StartLayer()
    {
        base.StartLayer();
        // Subscribed here and removed in HideLayer, so countdown expiry reaches this layer only
        // between those two calls.
        xoCountDown.OnCountDownComplete += OnCountDownDone;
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
        xoCountDown.OnCountDownComplete -= OnCountDownDone;
        if (OnFinishCallback != null)
        {
            // The callback runs before ClearUI resets the bags.
            OnFinishCallback();
        }
        ClearUI();
    }

    public void ButtonItemClickListener(UILSlotDaoVangType2Item item)
    {
        // Ignores picks after the last one; with pickme 3, a fourth call returns at count 3.
        if (count >= result.pickme)
        {
            return;
        }
        StartCoroutine(WaitToOpenBag(item));
    }

    public void OnCountDownDone()
    {
        // A bag still opening (every button off) picks the next one itself once it is shown.
        if (uiItems.Exists(a => a.btItem.enabled))
        {
            ButtonItemClickListener(GetRandomButton());
        }
    }

    public void Init(int betValue, ESSlotType2DiggingBean result, Action callback)
    {
        ClearUI();
        this.OnFinishCallback = callback;
        this.result = result;
        this.betValue = betValue;
        count = 0;
        // timeAutoDigg is the delay before OnCountDownDone picks a bag for the player.
        xoCountDown.Init(timeAutoDigg);
        xoCountDown.StartCountDown();
    }

    IEnumerator WaitToOpenBag(UILSlotDaoVangType2Item item)
    {
        // Turning every button off blocks clicks until this bag finishes; OnCountDownDone reads
        // the same flags to tell that an opening is in progress.
        uiItems.ForEach(a => a.btItem.enabled = false);
        AudioController.Instance.PlayAudio(_SoundOpenItem);
        if (uiItemSlected != null)
        {
            // The previous bag's amounts are hidden and given timeWaitHideItem before the new bag
            // animates.
            uiItemSlected.HideItem();
            yield return new WaitForSeconds(timeWaitHideItem);
        }
        uiItemSlected = item;
        // The reward is read before count++, so the first bag opened gets pickMeBean[0].
        uiItemSlected.ShowReward(result.pickMeBean[count], betValue);
        count++;

        // index grows by one per OnShowChild, so this waits until every amount of the bag is
        // shown; a bag with 3 amounts resumes after the third call.
        yield return new WaitUntil(() => uiItemSlected.index == uiItemSlected.data.money.Count);
        yield return new WaitForSeconds(timeWaitEnableButton);

        if (count == result.pickme)
        {
            foreach (var uiItem in uiItems)
            {
                if (!uiItem.isOpen)
                {
                    // Each unopened bag shows a random multiplier from valueFakes times the bet,
                    // for display only; FakeShowItem leaves isOpen false.
                    uiItem.FakeShowItem(valueFakes[UnityEngine.Random.Range(0, valueFakes.Length)] * betValue);
                }
            }
            yield return new WaitForSeconds(timeWaitEnableButton);
            this.Close();
        }
        else if (xoCountDown.isCountDone)
        {
            // The countdown ran out during the opening, while every button was off and
            // OnCountDownDone did nothing, so the pick happens here instead.
            ButtonItemClickListener(GetRandomButton());
        }
        else
        {
            // Only unopened bags become clickable again.
            foreach (var uiItem in uiItems)
            {
                if (!uiItem.isOpen)
                {
                    uiItem.btItem.enabled = true;
                }
            }
        }
    }

    UILSlotDaoVangType2Item GetRandomButton()
    {
        List<UILSlotDaoVangType2Item> items = new List<UILSlotDaoVangType2Item>();
        foreach (var item in uiItems)
        {
            if (!item.isOpen)
            {
                items.Add(item);
            }
        }

        if (items.Count > 0)
        {
            return items[UnityEngine.Random.Range(0, items.Count)];
        }

        // Reached when every bag is open.
        return null;
    }

    public void ClearUI()
    {
        this.count = 0;
        uiItems.ForEach(a => a.ClearUI());
        uiItemSlected = null;
        // Stopping coroutines ends any opening in progress, so a new Init starts from a clean
        // state.
        StopAllCoroutines();
        xoCountDown.StopCountDown();
    }
}

public class UILSlotDaoVangType2Item : MonoBehaviour
{
    public Animator anim;
    public Button btItem;
    public Text txtValue;
    public float timeMove;
    public List<float> scaleChilds;
    public List<Vector3> posMoves;
    public List<UILSlotDaoVangType2ItemChild> uiChilds;

    public bool isOpen;

    [HideInInspector]
    public ESSlotType2DiggingBeanItem data;
    [HideInInspector]
    public int bet;
    [HideInInspector]
    public int index;

    public void ShowReward(ESSlotType2DiggingBeanItem data, int bet)
    {
        isOpen = true;
        // index restarts at 0, and the layer waits for it to reach data.money.Count.
        index = 0;
        // Shuffling posMoves sends each amount to a random target spot.
        Common.Shuffle(posMoves);
        this.data = data;
        this.bet = bet;
        // Exactly 2 amounts play "reward2"; any other count plays "reward3".
        if (data.money.Count == 2)
        {
            anim.SetTrigger("reward2");
        }
        else
        {
            anim.SetTrigger("reward3");
        }
    }

    public void OnShowChild()
    {
        UILSlotDaoVangType2ItemChild child = Common.FindObjectInActive(uiChilds);
        child.SetMoney(data.money[index] * bet);
        // weightindex is 1-based here: a weight of 1 uses scaleChilds[0].
        float scale = scaleChilds[data.weightindex[index] - 1];
        child.transform.localScale = Vector3.zero;
        child.transform.localScale = new Vector3(scale, scale, 1);
        child.gameObject.SetActive(true);
        LeanTween.moveLocal(child.gameObject, posMoves[index], timeMove);
        // The layer's WaitUntil compares this counter with data.money.Count, so each amount must
        // cause exactly one call.
        index++;
    }

    public void OnShowMoney()
    {
        txtValue.text = Common.ConvertStringMoney(data.total * bet);
    }

    public void HideItem()
    {
        foreach (var item in uiChilds)
        {
            if (item.gameObject.activeSelf)
            {
                item.Hide();
            }
        }
    }

    /// <summary>
    /// Shows an amount without marking the bag open.
    /// </summary>
    public void FakeShowItem(int money)
    {
        txtValue.text = Common.ConvertStringMoney(money);
        anim.SetTrigger("fake");
    }

    public void ClearUI()
    {
        btItem.enabled = true;
        foreach (var item in uiChilds)
        {
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.gameObject.SetActive(false);
        }
        anim.SetTrigger("idle");
        // Clearing isOpen lets GetRandomButton and the re-enable step treat the bag as pickable
        // again.
        isOpen = false;
    }
}

public class UILSlotDaoVangType2ItemChild : MonoBehaviour
{
    public Animator anim;
    public Text txtMoney;

    public void SetMoney(double money)
    {
        txtMoney.text = Common.ConvertSubMoneyString(money, 3, false);
    }

    public void Hide()
    {
        anim.SetTrigger("hide");
    }
}
