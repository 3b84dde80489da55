/*
 * Converts money between wallets. Init sorts wallets by type id, builds or refreshes one
 * side-panel row per wallet, fills the source dropdown and selects its first entry, then either
 * zeroes the amount or preselects a target. LoadChangeRate resolves both wallet items from the
 * dropdown captions and sets fromIsGo. ConvertMoney, the rate texts and the divisibility check all
 * depend on these, so LoadChangeRate must run before them. Amount edits are capped at the source
 * wallet's balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class TabTransfer : MonoBehaviour
{
    [HideInInspector]
    public List<UITabTransferContent> uiContentLeft = null;

    public GameObject gContentLeftPrefabs;
    public Transform gContentLeftParent;

    public Dropdown dMenuFrom;
    public Dropdown dMenuto;

    public InputField inputAmount;

    public Text txtToAmount;

    public Sprite[] iconMoney;
    public Image imgMoney;

    public GameObject gHelp;
    public Text txtHelp;

    public Text txtRate1;
    public Text txtRate2;

    /// <summary>
    /// Source option index as of the last change. Init sets it to -1 so the target list is built.
    /// </summary>
    int currentFromId;
    MTransferMoneyData mData;
    MTransferMoneyItem mItemFrom;
    MTransferMoneyItem mItemTo;
    /// <summary>
    /// True when the source wallet is the GO wallet. It picks the conversion direction.
    /// </summary>
    bool fromIsGo;

    public void Init(MTransferMoneyData mData, int idTarget)
    {
        this.mData = mData;
        // Sorting gives a fixed order, which matters because existing rows are refreshed by
        // position.
        this.mData.datas = this.mData.datas.OrderBy(a => a.UserMoneyWalletTypeID).ToList();
        this.gHelp.SetActive(false);

        // content left
        if (uiContentLeft == null || uiContentLeft.Count <= 0)
        {
            for (int i = 0; i < mData.datas.Count; i++)
            {
                GameObject go = GameObject.Instantiate(gContentLeftPrefabs, gContentLeftParent);
                go.transform.localScale = Vector3.one;
                go.SetActive(true);

                UITabTransferContent ui = go.GetComponent<UITabTransferContent>();
                ui.Init(mData.datas[i]);
                uiContentLeft.Add(ui);
            }
        }
        else
        {
            // Rows are reused by position, so there must be at least as many rows as wallets.
            for (int i = 0; i < mData.datas.Count; i++)
            {
                uiContentLeft[i].Init(mData.datas[i]);
            }
        }

        currentFromId = -1;
        Common.LoadDropDownMenu(mData.GetFromNameMoney(), dMenuFrom);
        // With currentFromId at -1, the target list is loaded from the first source's caption.
        DropDownValueFromChange(0);
        MTransferMoneyItem item = this.mData.GetItemWalletById(idTarget);
        if (item == null)
        {
            inputAmount.text = "0";
            ConvertMoney();
        }
        else
        {
            dMenuto.value = dMenuto.options.FindIndex(a => a.text.Equals(item.UserMoneyWalletTypeName));
            dMenuto.Select();
            dMenuto.RefreshShownValue();
        }
        this.gameObject.SetActive(true);

        UILayerController.Instance.HideLoading();
    }

    public void ConvertMoney()
    {
        // From a non-GO wallet, the amount is multiplied by that wallet's rate; from GO, it is
        // divided by the target's rate. For example, with rate 25000, 2 units become 50000 GO, and
        // 50000 GO become 2 units shown as currency.
        double desMoney = !fromIsGo ? Common.GetInputFieldNumber(inputAmount.text) * mItemFrom.ExchangeRate : Common.GetInputFieldNumber(inputAmount.text) / mItemTo.ExchangeRate;
        imgMoney.sprite = iconMoney[!fromIsGo ? 1 : 0];
        string money = !fromIsGo ? Common.ConvertStringMoney(desMoney) : desMoney.ToString("C");
        txtToAmount.text = "Số tiền nhận:      " + Common.FillColorString(money, Common.HEX_YELLOW) + " ";
    }

    public void InputFieldValueChange()
    {
        if (string.IsNullOrEmpty(inputAmount.text))
        {
            inputAmount.text = "0";
            return;
        }

        double maxMoney = mData.GetMoneyByName(dMenuFrom.captionText.text);
        double curNum = Common.GetInputFieldNumber(inputAmount.text);
        curNum = curNum > maxMoney ? Math.Truncate(maxMoney) : curNum;
        inputAmount.text = Common.ConvertStringMoney(curNum);
        ConvertMoney();
        inputAmount.MoveTextEnd(false);
    }

    public void DropDownValueFromChange(int id)
    {
        // The target list is rebuilt when leaving index 0 or arriving at index 0. Moves between
        // two non-zero indexes keep the current targets.
        if (currentFromId == 0 || (currentFromId != 0 && dMenuFrom.value == 0))
        {
            Common.LoadDropDownMenu(mData.GetToNameMoney(dMenuFrom.captionText.text), dMenuto);
        }
        LoadChangeRate();
        this.currentFromId = dMenuFrom.value;
        inputAmount.text = "0";
    }

    public void DropDownValueToChange(int id)
    {
        LoadChangeRate();
        inputAmount.text = "0";
    }

    public void LoadChangeRate()
    {
        this.mItemFrom = mData.GetItemWalletByName(dMenuFrom.captionText.text);
        this.mItemTo = mData.GetItemWalletByName(dMenuto.captionText.text);
        fromIsGo = mItemFrom.IsTransferGO();

        // Both texts use the rate of whichever wallet is not GO, so the shown rate is GO per unit.
        txtRate1.text = "Tỷ lệ chuyển vào: " + Common.ConvertStringMoney((double)(fromIsGo ? mItemTo.ExchangeRate : mItemFrom.ExchangeRate)) + " GO = 1";
        txtRate2.text = "= " + Common.ConvertStringMoney((double)(fromIsGo ? mItemTo.ExchangeRate : mItemFrom.ExchangeRate)) + " GO";
    }

    public void ButtonTransferClickListener()
    {
        if (string.IsNullOrEmpty(inputAmount.text))
        {
            NotifyController.Instance.Init("Chưa nhập 'Số tiền chuyển'.", NotifyController.TypeNotify.Error);
            return;
        }

        double amount = Common.GetInputFieldNumber(inputAmount.text);
        if (amount <= 0)
        {
            NotifyController.Instance.Init("'Số tiền chuyển' phải lớn hơn 0.", NotifyController.TypeNotify.Error);
            return;
        }

        // From GO, the amount must be a whole multiple of the target's rate. For example, rate
        // 25000 accepts 50000 but rejects 60000.
        if (fromIsGo)
        {
            if (amount % mItemTo.ExchangeRate != 0)
            {
                NotifyController.Instance.Init("Số tiền cần chuyển phải chia hết cho " + Common.ConvertStringMoney((double)mItemTo.ExchangeRate) + ".", NotifyController.TypeNotify.Error);
                return;
            }
        }

        UILayerController.Instance.ShowLoading();
        // Wallet ids are looked up by caption text, and the amount is sent as a string.
        SendRequest.SendFundTransferRequest(mData.GetIDWalletByName(dMenuFrom.captionText.text), mData.GetIDWalletByName(dMenuto.captionText.text), amount.ToString());
    }

    public void ShowHelp(string info, Vector3 pos)
    {
        this.txtHelp.text = info.Replace("<br/>", "\n");
        // The panel is placed at a fixed offset from the hint icon's world position.
        this.gHelp.transform.position = pos + new Vector3(0.05f, 0.31f, 0f);
        this.gHelp.SetActive(true);
    }

    public void HideHelp()
    {
        this.gHelp.SetActive(false);
    }
}
