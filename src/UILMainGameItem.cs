/*
 * One game tile in the main game list. Init stores the game info, shows its name, adds a status
 * badge for non-slot categories, then loads the icon asynchronously. LoadJackpot sets the badge
 * from the highest jackpot multiplier. On its first data it also borrows a jackpot panel from the
 * pool and starts DelayToShowJackpot, which alternates the tile name and the panel forever. A
 * click routes by lock flag, status and category to a game data request, a game URL request or a
 * table-game menu entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UILMainGameItem : MonoBehaviour
{
    public Image imgAvt;
    public Image imgStatus;
    public Text txtName;
    public CanvasGroup alphaGroup;
    public MGameInfo mGameInfo;
    public UILMainGameJackpot uiJackpot;
    public UILMainGameSlot uiSlot;

    /// <summary>
    /// Multiplier whose badge is shown now, so a repeat LoadStatus call with the same value skips
    /// the sprite lookup. It resets to 1 whenever the plain status badge is used.
    /// </summary>
    private int lastMulti;

    public void Init(MGameInfo mGameInfo, float delay)
    {
        this.mGameInfo = mGameInfo;
        txtName.text = mGameInfo.Name;
        // Slot-category tiles get no badge here; theirs is set only when LoadStatus is called
        // later, as LoadJackpot does.
        if (mGameInfo.CateId != (int)ESCategory.Slots)
        {
            LoadStatus();
        }
        StartCoroutine(Common.LoadIconGameFromURL(imgAvt, mGameInfo.IdImage, mGameInfo.UrlImage, alphaGroup, delay, (ESGameIconStatus)mGameInfo.Status));
    }

    public void LoadStatus(int multi = 1)
    {
        // Multipliers above 1 show an xN badge. For example, multi 3 after multi 2 loads the x3
        // sprite, and a second call with 3 changes nothing. If no sprite exists, the previous
        // badge stays visible.
        if (multi > 1)
        {
            if (multi != lastMulti)
            {
                lastMulti = multi;
                Sprite imgStatusSprite = SpriteController.Instance.GetSpriteGameStatusXHu(multi);
                if (imgStatusSprite != null)
                {
                    imgStatus.gameObject.SetActive(true);
                    imgStatus.sprite = imgStatusSprite;
                }
            }
        }
        else
        {
            lastMulti = 1;
            // A game under maintenance shows no badge. Other statuses show their sprite, or hide
            // the badge when none exists.
            if (mGameInfo.Status == (int)ESGameIconStatus.Maintain)
            {
                imgStatus.gameObject.SetActive(false);
            }
            else
            {
                Sprite imgStatusSprite = SpriteController.Instance.GetSpriteGameStatusById(mGameInfo.Status);
                if (imgStatusSprite != null)
                {
                    imgStatus.gameObject.SetActive(true);
                    imgStatus.sprite = imgStatusSprite;
                }
                else
                {
                    imgStatus.gameObject.SetActive(false);
                }
            }
        }
    }

    public void OnEnable()
    {
        // Re-enabling restarts the name/jackpot cycle from the name-visible state, because
        // OnDisable stopped the previous coroutine partway through.
        if (uiJackpot != null)
        {
            uiJackpot.canvasGroup.alpha = 0;
            txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, 1);
            StartCoroutine(DelayToShowJackpot());
        }
    }

    public void OnDisable()
    {
        StopAllCoroutines();
    }

    public void ClearUI()
    {
        // Resets the tile for reuse: the badge multiplier cache, the panel references and the
        // name's opacity.
        StopAllCoroutines();
        lastMulti = 1;
        uiJackpot = null;
        uiSlot = null;
        txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, 1);
    }

    public void ButtonChooseClickListener()
    {
        // A locked game only shows a notice. Otherwise the tile registers itself as LMainGame's
        // selected item before the status is checked, so ComingSoon and maintenance clicks still
        // change the selection.
        if (mGameInfo.Lock)
        {
            LPopup.OpenPopup("THÔNG BÁO", "Bạn đã khóa Trò chơi này!", true);
        }
        else
        {
            UILayerController.Instance.GetLayer<LMainGame>().uiGameItemSelected = this;
            switch ((ESGameIconStatus)mGameInfo.Status)
            {
                case ESGameIconStatus.ComingSoon:
                    break;
                case ESGameIconStatus.Maintain:
                    LPopup.OpenPopup("THÔNG BÁO", "Game đang được bảo trì! Xin vui lòng quay lại sau!", true);
                    break;
                case ESGameIconStatus.New:
                case ESGameIconStatus.Hot:
                case ESGameIconStatus.Normal:
                default:
                    switch (mGameInfo.CateId)
                    {
                        // Mini-games record currentGame and request game data. So do slots that
                        // the server setting lists as type 1 or 2. Other slots and unknown
                        // categories request a game URL with the wallet id instead.
                        case (int)ESCategory.MiniGames:
                            Database.Instance.currentGame = mGameInfo.Id;
                            UILayerController.Instance.ShowLoading();
                            SendRequest.SendGetGameData(mGameInfo.Id);
                            break;
                        case (int)ESCategory.Slots:
                            if (Database.Instance.serverSetting.IsHaveGameSlotType1(mGameInfo.Id) || Database.Instance.serverSetting.IsHaveGameSlotType2(mGameInfo.Id))
                            {
                                Database.Instance.currentGame = mGameInfo.Id;
                                UILayerController.Instance.ShowLoading();
                                SendRequest.SendGetGameData(mGameInfo.Id);
                            }
                            else
                            {
                                UILayerController.Instance.ShowLoading();
                                SendRequest.SendGetUrlGame(mGameInfo.CateId, mGameInfo.Id, mGameInfo.WalletId);
                            }
                            break;
                        case (int)ESCategory.TableGames:
                            // The table game id plus 100 is matched against ESTableGame values;
                            // for example, an id whose value plus 100 equals ESTableGame.Poker
                            // opens the poker mini game. Ids with no matching value do nothing.
                            switch (mGameInfo.Id + 100)
                            {
                                case (int)ESTableGame.Poker:
                                    MenuMiniGame.Instance.ButtonGamePocker();
                                    break;
                                case (int)ESTableGame.TaiXiu:
                                    MenuMiniGame.Instance.ButtonGameTaiXiu();
                                    break;
                                case (int)ESTableGame.VQMM:
                                    MenuMiniGame.Instance.ButtonGameVQMM();
                                    break;
                                case (int)ESTableGame.Slot:
                                    MenuMiniGame.Instance.ButtonGame777();
                                    break;
                                case (int)ESTableGame.Bong:
                                    MenuMiniGame.Instance.ButtonGameBong();
                                    break;
                                case (int)ESTableGame.DaQuy:
                                    MenuMiniGame.Instance.ButtonGameDaQuy();
                                    break;
                            }
                            break;
                        default:
                            UILayerController.Instance.ShowLoading();
                            SendRequest.SendGetUrlGame(mGameInfo.CateId, mGameInfo.Id, mGameInfo.WalletId);
                            break;
                    }
                    break;
            }
        }
    }

    public void LoadJackpot(List<WSTopJackpotItem> jackpots, XOObjectPoolManager xoPool)
    {
        // Without jackpot data only the plain status badge is refreshed, and any existing jackpot
        // panel is left as it is.
        if (jackpots == null || jackpots.Count <= 0)
        {
            LoadStatus();
            return;
        }
        // Starts at 1 so that only multipliers above 1 produce an xN badge; for example, multiples
        // 1, 2 and 4 give hxu 4.
        int hxu = 1;
        foreach (var jp in jackpots)
        {
            if (jp.Multiple > hxu)
            {
                hxu = jp.Multiple;
            }
        }
        LoadStatus(hxu);
        // The first data borrows a panel, places it hidden at the tile's centre and starts the
        // fade cycle. Later calls only update the amounts.
        if (uiJackpot == null)
        {
            uiJackpot = xoPool.BorrowObject<UILMainGameJackpot>();
            uiJackpot.transform.SetParent(transform);
            uiJackpot.transform.localPosition = Vector3.zero;
            uiJackpot.canvasGroup.alpha = 0;
            uiJackpot.LoadJackpot(jackpots);
            StartCoroutine(DelayToShowJackpot());
        }
        else
        {
            uiJackpot.UpdateJackpot(jackpots);
        }
    }

    public void AddSlotRunbackground(UILMainGameSlot uiSlot)
    {
        // Becoming the last sibling makes the slot panel draw over the icon and any jackpot panel.
        this.uiSlot = uiSlot;
        uiSlot.transform.SetParent(transform);
        uiSlot.transform.localPosition = Vector3.zero;
        uiSlot.transform.SetAsLastSibling();
    }

    IEnumerator DelayToShowJackpot()
    {
        // After 6 seconds the jackpot panel fades in over 2 seconds while the name fades out. The
        // 10-second wait begins together with that fade, so the panel is fully shown for about 8
        // seconds. Then the fade reverses and the loop repeats, leaving the name fully shown for
        // about 4 seconds.
        while (true)
        {
            yield return new WaitForSeconds(6f);
            LeanTween.value(gameObject, new Action<float>((value) =>
            {
                // The null checks let ClearUI drop the panel while a tween is still running.
                if (uiJackpot != null)
                {
                    uiJackpot.canvasGroup.alpha = value;
                    txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, 1 - value);
                }
            }), 0, 1, 2f).setOnComplete(() =>
            {
                if (uiJackpot != null)
                {
                    uiJackpot.canvasGroup.alpha = 1;
                    txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, 0);
                }
            });
            yield return new WaitForSeconds(10);
            LeanTween.value(gameObject, new Action<float>((value) =>
            {
                if (uiJackpot != null)
                {
                    uiJackpot.canvasGroup.alpha = 1 - value;
                    txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, value);
                }
            }), 0, 1, 2f).setOnComplete(() =>
            {
                if (uiJackpot != null)
                {
                    uiJackpot.canvasGroup.alpha = 0;
                    txtName.color = new Color(txtName.color.r, txtName.color.g, txtName.color.b, 1);
                }
            });
        }
    }
}
