/*
 * Drives the deposit panel with card top-up, bank transfer and gift code sub-tabs, where card and
 * bank share one page under the first button. Card and bank content loads in stages, and each
 * stage either draws or sends a request. LPurchaseInfo stores each response in the public cache
 * fields and calls the matching Load method again, so the chain continues until everything is
 * cached. Bank receiver details are fetched per bank when the dropdown changes and kept in
 * bankReceiverData. FirstInit must run before use, since it creates that dictionary and clears the
 * caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabPurchase : MonoBehaviour
{
    [HideInInspector]
    public TypeTab curTab = TabPurchase.TypeTab.None;
    /// <summary>
    /// Card and Bank double as indices into imgTabNapButton and txtTabNapButton; GiftCode is 5 and
    /// is never used as an index.
    /// </summary>
    public enum TypeTab
    {
        None = -1,
        Card = 0,
        Bank = 1,
        GiftCode = 5
    };


    public GameObject gPurchase;
    public GameObject gPurchaseNone;
    public GameObject gGiftcode;
    public GameObject gArrowGiftcode;
    public GameObject gArrowPurchase;
    public Text txtPurchaseNone;

    public Sprite[] imgButton;
    public List<Button> buttons;

    public Dropdown dMenuTypeCard;
    public InputField inputCode;
    public InputField inputSeri;

    public InputField inputGiftCode;

    [Space(20)]

    public GameObject gPurchaseCard;
    public GameObject gPurchaseBank;

    public Text txtBankGoName;
    public Text txtBankSeri;
    public Text txtBankNoiDung;
    public Text txtBankHelp;

    public Dropdown dMenuBank;

    public Sprite[] sprTabNapButton;
    public List<Button> imgTabNapButton;
    public List<Text> txtTabNapButton;

    /// <summary>
    /// Null means not yet fetched; the Load methods send the request whenever they find null.
    /// </summary>
    [HideInInspector]
    public MAllTypeCardPurchases mCardData;
    [HideInInspector]
    public MReponseDataError mCardDataError;

    [HideInInspector]
    public MPurchaseListBank mBankData;
    [HideInInspector]
    public MReponseDataError mBankDataError;
    [HideInInspector]
    public Dictionary<string, MPurchaseBankReceiver> bankReceiverData;

    /// <summary>
    /// Bank id of the receiver request in flight; GetBankReceiverResponse stores the answer under
    /// it, so only the latest request is tracked.
    /// </summary>
    string idReceiveLoading;

    public void ButtonSelectListener(int idx)
    {
        if ((int)curTab == idx)
            return;
        SelectTab((TypeTab)idx);
    }

    public void ButtonNapGiftCodeListener()
    {
        // Clicks are ignored unless this layer is the current one.
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo)) return;
        if (string.IsNullOrEmpty(inputGiftCode.text)) { NotifyController.Instance.Init("Bạn chưa nhập GiftCode!", NotifyController.TypeNotify.Error); return; }

        // Gift codes go through the purchase request with an empty serial and the fixed type
        // "Gift"; the result arrives as the Purchase response.
        SendRequest.SendPurchaseRequest(string.Empty, inputGiftCode.text, "Gift");
        UILayerController.Instance.ShowLoading();
    }

    public void ButtonNapCardListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo)) return;
        if (string.IsNullOrEmpty(inputCode.text) || string.IsNullOrEmpty(inputSeri.text))
        {
            NotifyController.Instance.Init("Nhập thiếu thông tin. Xin kiểm tra lại!", NotifyController.TypeNotify.Error);
            return;
        }
        // The card type sent is the dropdown's visible caption text.
        SendRequest.SendPurchaseRequest(inputSeri.text, inputCode.text, dMenuTypeCard.captionText.text);
        UILayerController.Instance.ShowLoading();
    }

    public void ButtonSummitBankListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo)) return;
        XODebug.LogError("dMenuBank.captionText.text " + dMenuBank.captionText.text);
        string bankId = mBankData.GetValueByBankName(dMenuBank.captionText.text);
        if (string.IsNullOrEmpty(bankId))
        {
            NotifyController.Instance.Init("Bạn chưa chọn loại Ngân Hàng", NotifyController.TypeNotify.Error);
        }
        else
        {
            // Indexing assumes the receiver for this id was cached by GetBankReceiverResponse; a
            // missing key throws, and int.Parse throws if the id is not numeric.
            MPurchaseBankReceiver bankReceiver = bankReceiverData[bankId];

            UILayerController.Instance.ShowLoading();
            SendRequest.SendDepositBank(bankReceiver.Note, bankReceiver.BankAccountNumber, bankReceiver.BankAccountName, int.Parse(bankId), dMenuBank.captionText.text);
        }
    }

    public void ButtonCopyBankListener(Text txt)
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo)) return;
        Common.CopyToClipboard(txt.text);
        // The notice depends on which label was passed; any other label is copied without a
        // notice.
        if (txt.Equals(txtBankGoName))
            NotifyController.Instance.Init("Sao chép 'CHỦ TÀI KHOẢN'", NotifyController.TypeNotify.Success);
        else if (txt.Equals(txtBankSeri))
            NotifyController.Instance.Init("Sao chép 'SỐ TÀI KHOẢN'", NotifyController.TypeNotify.Success);
        else if (txt.Equals(txtBankNoiDung))
            NotifyController.Instance.Init("Sao chép 'NỘI DUNG CHUYỂN KHOẢN'", NotifyController.TypeNotify.Success);
    }


    public void FirstInit()
    {
        mCardData = null;
        mCardDataError = null;
        mBankDataError = null;
        mBankData = null;
        bankReceiverData = new Dictionary<string, MPurchaseBankReceiver>();
    }

    public void Init(TypeTab tab)
    {
        gameObject.SetActive(true);
        SelectTab(tab);
    }

    public void SelectTab(TypeTab curTab)
    {
        // The parameter shadows the field until the assignment below.
        if (curTab == TypeTab.Card) XOAnalyticsManager.Instance.TrackNoParam("click_purchase");
        else if (curTab == TypeTab.Bank) XOAnalyticsManager.Instance.TrackNoParam("click_bank");
        else if (curTab == TypeTab.GiftCode) XOAnalyticsManager.Instance.TrackNoParam("click_giftcode");
        this.curTab = curTab;

        gArrowGiftcode.SetActive(curTab == TypeTab.GiftCode);
        gArrowPurchase.SetActive(curTab == TypeTab.Card || curTab == TypeTab.Bank);
        gGiftcode.SetActive(curTab == TypeTab.GiftCode);
        gPurchase.SetActive(curTab == TypeTab.Card || curTab == TypeTab.Bank);
        // Content panels and the none message start hidden; the Load methods turn on the one that
        // applies.
        gPurchaseCard.SetActive(false);
        gPurchaseBank.SetActive(false);
        gPurchaseNone.SetActive(false);

        buttons[0].image.sprite = (curTab == TypeTab.Card || curTab == TypeTab.Bank) ? imgButton[1] : imgButton[0];
        buttons[1].image.sprite = (curTab == TypeTab.GiftCode) ? imgButton[1] : imgButton[0];

        switch (curTab)
        {
            case TypeTab.Card:
            case TypeTab.Bank:
                LoadTabPurchase();
                break;
            case TypeTab.GiftCode:
                LoadTabGiftCode();
                break;
        }
    }

    public void LoadTabGiftCode()
    {
        inputGiftCode.text = string.Empty;
    }

    public void LoadTabPurchase()
    {
        imgTabNapButton.ForEach(a => { a.image.sprite = sprTabNapButton[0]; });
        txtTabNapButton.ForEach(a => { a.color = Color.white; });

        // Only reached for Card or Bank, so the index is 0 or 1.
        imgTabNapButton[(int)curTab].image.sprite = sprTabNapButton[1];
        txtTabNapButton[(int)curTab].color = Color.black;

        switch (curTab)
        {
            case TypeTab.Card:
                LoadTabPurchaseCard();
                break;
            case TypeTab.Bank:
                LoadTabPurchaseBank();
                break;
        }
    }

    public void LoadTabPurchaseCard()
    {
        // Three stages: with no rule check yet it requests one; a non-zero error shows its
        // message; error 0 needs the card types. E.g. on a first visit it requests the check, the
        // response calls back here, it then requests the types, and the second response fills the
        // dropdown.
        if (mCardDataError == null)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendCheckNapCard();
        }
        else if (mCardDataError.error != 0)
        {
            gPurchaseNone.SetActive(true);
            txtPurchaseNone.text = mCardDataError.message;
        }
        else
        {
            if (mCardData == null) { UILayerController.Instance.ShowLoading(); SendRequest.SendGetAllTelCo(); return; }
            gPurchaseCard.SetActive(true);

            List<string> cardTypes = new List<string>();
            for (int i = 0; i < mCardData.datas.Count; i++)
            {
                cardTypes.Add(mCardData.datas[i].Value);
            }
            Common.LoadDropDownMenu(cardTypes, dMenuTypeCard);
            inputCode.text = string.Empty;
            inputSeri.text = string.Empty;
        }
    }

    /// <summary>
    /// Same staged loading as the card tab, using the deposit bank rules and the bank list.
    /// </summary>
    public void LoadTabPurchaseBank()
    {
        if (mBankDataError == null)
        {
            UILayerController.Instance.ShowLoading();
            SendRequest.SendCheckRulesDepositBank();
        }
        else if (mBankDataError.error != 0)
        {
            gPurchaseNone.SetActive(true);
            txtPurchaseNone.text = mBankDataError.message;
        }
        else
        {
            if (mBankData == null) { UILayerController.Instance.ShowLoading(); SendRequest.SendListDepositBank(); return; }
            gPurchaseBank.SetActive(true);
            Common.LoadDropDownMenu(mBankData.GetListBank(), dMenuBank);
            // Loads receiver details for the bank that the refilled dropdown now shows.
            OnBankDropDownChange();
        }
    }

    public void GetBankReceiverResponse(MPurchaseBankReceiver receiver)
    {
        // A null receiver is not cached, so choosing that bank again sends a new request.
        if (receiver != null)
        {
            bankReceiverData.Add(idReceiveLoading, receiver);
        }

        LoadBankData(receiver);
    }

    public void OnBankDropDownChange()
    {
        string bankId = mBankData.GetValueByBankName(dMenuBank.captionText.text);
        // A caption with no matching id, e.g. nothing chosen, blanks the fields.
        if (string.IsNullOrEmpty(bankId))
            LoadBankData(null);
        else
        {
            if (bankReceiverData.ContainsKey(bankId))
                LoadBankData(bankReceiverData[bankId]);
            else
            {
                idReceiveLoading = bankId;
                UILayerController.Instance.ShowLoading();
                SendRequest.SendGetBankReceiver(bankId);
            }
        }
    }
    public void LoadBankData(MPurchaseBankReceiver receiver)
    {
        if (receiver == null)
        {
            // The help text uses template 1 of Common.dictMessage, with fixed placeholder
            // arguments when no receiver is known and the account number and note otherwise.
            txtBankHelp.text = string.Format(Common.dictMessage[1], "của PELDATOR", "Tên tài khoản GO");
            txtBankGoName.text = string.Empty;
            txtBankSeri.text = string.Empty;
            txtBankNoiDung.text = string.Empty;
        }
        else
        {
            txtBankHelp.text = string.Format(Common.dictMessage[1], receiver.BankAccountNumber, receiver.Note);
            txtBankGoName.text = receiver.BankAccountName;
            txtBankSeri.text = receiver.BankAccountNumber;
            txtBankNoiDung.text = receiver.Note;
        }
    }

}
