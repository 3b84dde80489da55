/*
 * Shows the user's VIP level, points and a progress slider from MVipInfos, plus a detail panel for
 * one level chosen through UITabVipButton. Init fills the level labels and the slider, then shows
 * details for entry 1 and sets isLoad.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TabVip : MonoBehaviour
{
    public Slider slider;
    public Image imgIcon;
    public Text txtContent;
    public Text txtDetailVip;
    public GameObject gDetailVip;
    public List<UITabVipTextLevel> txtSlider;
    private MVipInfos mData;
    public Sprite[] imgAvt;

    public bool isLoad;

    public void Init(MVipInfos mData)
    {
        this.mData = mData;
        MUserLogin userLogin = Database.Instance.UserInfo();
        txtContent.text = "Cấp độ hiện tại: " + userLogin.GetVip() + "\nĐiểm VIP hiện tại: " + Common.FillColorString(userLogin.vipPoint.ToString(), Common.HEX_YELLOW);
        imgIcon.sprite = imgAvt[userLogin.vipIndex];
        txtSlider.ForEach(a => a.Init(mData));

        // The slider value is the level's share plus progress toward the next level's points. For
        // example, vipIndex 2 of 5 levels gives 0.4, and 500 points against 1000 adds 0.5, for
        // 0.9. At the top level the last entry's points are used.
        float levelFraction = (float)userLogin.vipIndex / (float)mData.Count;
        double nextLevelPoint = userLogin.vipIndex >= mData.Count - 1 ? mData.Entities[mData.Count - 1].Point : mData.Entities[userLogin.vipIndex + 1].Point;
        slider.value = (float)(levelFraction + userLogin.vipPoint / nextLevelPoint);

        InitDetail(1);
        gameObject.SetActive(true);
        isLoad = true;

    }

    public void InitDetail(int idx)
    {
        txtDetailVip.text = "Cấp độ: " + Common.FillColorString(mData.Entities[idx].Name, Common.HEX_YELLOW) + "\nĐiểm VP: " + "<color=#C8F86DFF>" + Common.ConvertStringMoney(mData.Entities[idx].Point) + "</color>" + "\nTổng đài CSKH " + "<color=#C8F86DFF>24/24</color>";
        // Moves the detail panel to position idx among its siblings.
        gDetailVip.transform.SetSiblingIndex(idx);
    }


    public void ButtonPaymentClickListener()
    { 
        LPurchaseInfo lpurchaseInfo = (LPurchaseInfo)UILayerController.Instance.ShowLayer(UILayerKey.LPurchaseInfo);
        lpurchaseInfo.Init(LPurchaseInfo.Tab.Reward, 0);
    }
}
/// <summary>
/// One game row in a lock list: data holds the server item and toggle holds the edited allow state.
/// </summary>
public class UITabSecurityGameItem : MonoBehaviour
{
    public Toggle toggle;
    public Text txtGameName;
    public WSGetListGameLockResponseItem data;

    public void Init(WSGetListGameLockResponseItem data)
    {
        this.data = data;
        toggle.isOn = data.IsPlay;
        txtGameName.text = data.GameName;
    }

    public void SaveData()
    {
        // Writes the toggle into data and persists it through SaveLock.
        data.IsPlay = toggle.isOn;
        Database.Instance.mMainGame.SaveLock(data.GameCateId, data.GameId, data.IsPlay);
    }

    public WSGetListGameLockResponseItem GetNewData()
    {
        // Returns a new object, so a request can carry the toggle state without changing data
        // before SaveData runs.
        return new WSGetListGameLockResponseItem { GameName = data.GameName, GameCateId=data.GameCateId, GameId=data.GameId, Id=data.Id, IsPlay=toggle.isOn, UserId=data.UserId };
    }
}
