/*
 * Transfers money to an agent, with an agent tab and a note tab. Init loads the agent list into
 * the looping scroll, switches to the agent tab and checks a preselected agent's name. CheckAgent
 * verifies a name against the local list first; for unknown names it sends a find request, whose
 * result LoadCheck applies. The check mark set by those two is what ButtonChuyenClickListener
 * requires before sending. Getting an OTP stores the amount in money before the request.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabSell : MonoBehaviour
{
    /// <summary>
    /// Values match the indices given to ButtonTabClickListener: 0 is agent and 1 is note.
    /// </summary>
    public enum Tab { None = -1, Agent = 0, Note}
    public LoopVerticalScrollRect scroll;

    public InputField inputNameAgent, inputMoney, inputContent, inputOTP;

    public GameObject gCheck, gCancel;

    public Text levelAgent;

    public Sprite[] imgButtons;

    public Button[] bts;

    public Text[] txtBts;

    public GameObject gAgent, gNote;
    private MAgentData mData;
    /// <summary>
    /// The last agent name checked. EndInput skips the check while the field still holds this name.
    /// </summary>
    private string inputOld;
    public double money;
    public string idAgent;

    Tab tab = Tab.None;
    /// <summary>
    /// Scroll cells are cleared whenever the object is disabled, and Init loads them again.
    /// </summary>
    private void OnDisable()
    {
        scroll.ClearCells();
    }

    /// <summary>
    /// There are two separate limits: the balance must be at least 1000 and the entered amount at
    /// least 10000. The amount is stored before the popup, so GetOTP sends that stored value.
    /// </summary>
    public void ButtonGetOTPClickListener()
    {
        if (Database.Instance.UserInfo().coin < 1000)
        {
            NotifyController.Instance.Init("Số dư tài khoản của bạn không đủ.", NotifyController.TypeNotify.Error);
            return;
        }
        money = Common.GetInputFieldNumber(inputMoney.text);
        if (money < 10000)
        {
            NotifyController.Instance.Init("Cần chuyển tối thiểu là 10,000.", NotifyController.TypeNotify.Error);
            return;
        }
        LPopup.OpenPopupOTP(GetOTP);
    }

    void GetOTP(bool isOK)
    {
        if (isOK)
        {
            UILayerController.Instance.HideLayer(UILayerKey.LPopup);
            UILayerController.Instance.ShowLoading();
            SendRequest.SendGetOTPRequest(TypeOTP.TransferGo, money);
        }
    }

    /// <summary>
    /// The gates run in order: current layer, verified agent, name and amount present, OTP,
    /// transfer content, then the 10000 minimum.
    /// </summary>
    public void ButtonChuyenClickListener()
    {
        if (!UILayerController.Instance.IsCurrentLayer(UILayerKey.LPurchaseInfo))
        {
            return;
        }
        // gCheck is turned on only for a listed agent in CheckAgent or for an error-zero result in
        // LoadCheck, so it stands for a verified agent.
        if (!gCheck.activeSelf)
        {
            NotifyController.Instance.Init("Tên đại lý không hợp lệ.", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputNameAgent.text) || string.IsNullOrEmpty(inputMoney.text))
        {
            NotifyController.Instance.Init("Vui lòng nhập đầy đủ thông tin.", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputOTP.text))
        {
            NotifyController.Instance.Init("Chưa nhập OTP!", NotifyController.TypeNotify.Error);
            return;
        }

        if (string.IsNullOrEmpty(inputContent.text))
        {
            NotifyController.Instance.Init("Chưa nhập nội dung chuyển khoản!", NotifyController.TypeNotify.Error);
            return;
        }

        money = Common.GetInputFieldNumber(inputMoney.text);
        if (money < 10000)
        {
            NotifyController.Instance.Init("Cần chuyển tối thiểu là 10,000", NotifyController.TypeNotify.Error);
            return;
        }

        UILayerController.Instance.ShowLoading();
        SendRequest.SendTransferGoAgentRequest(inputNameAgent.text, money, inputOTP.text, inputContent.text);
    }

    public void ButtonHuyClickListener()
    {
        inputNameAgent.text = string.Empty;
        inputMoney.text = string.Empty;
        inputContent.text = string.Empty;
        inputOTP.text = string.Empty;
        inputOld = string.Empty;
    }

    public void ButtonTabClickListener(int idx)
    {
        LoadTab((Tab)idx);
    }

    public void ButtonAgentClickListener()
    {
        LPurchaseInfo layer = UILayerController.Instance.GetLayer<LPurchaseInfo>();
        layer.ButtonChangeTabClickListener((int)LPurchaseInfo.Tab.Agent);
    }

    public void EndInput()
    {
        if (inputOld.Equals(inputNameAgent.text))
        {
            return;
        }
        inputOld = inputNameAgent.text;
        CheckAgent(inputNameAgent.text);
    }

    public void InputFieldValueChange()
    {
        if (string.IsNullOrEmpty(inputMoney.text))
        {
            inputMoney.text = "0";
            return;
        }

        double maxMoney = Database.Instance.UserInfo().coin;
        double curNum = Common.GetInputFieldNumber(inputMoney.text);
        curNum = curNum > maxMoney ? Math.Truncate(maxMoney) : curNum;
        inputMoney.text = Common.ConvertStringMoney(curNum);
        inputMoney.MoveTextEnd(false);
    }

    /// <summary>
    /// When an item is given, its name is checked and remembered. With no item, both marks are
    /// hidden.
    /// </summary>
    public void Init(MAgentData mData, MAgentItem item)
    {
        this.mData = mData;
        LoadTab(Tab.Agent);
        scroll.Load<MAgentItem>(mData.datas, true);

        if (item == null)
        {
            CheckAgent(string.Empty);
            inputOld = string.Empty;
        }
        else
        {
            CheckAgent(item.userName);
            inputOld = item.userName;
        }

        this.gameObject.SetActive(true);
    }

    public void CheckAgent(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            gCancel.SetActive(false);
            gCheck.SetActive(false);
        }
        else
        {
            // A listed agent is verified locally, and its level, user name and tenant id come from
            // the local item. Otherwise both marks are hidden and a find request is sent with the
            // field's text.
            bool isListed = mData.CheckContain(name);
            inputOld = name;
            if (isListed)
            {
                gCancel.SetActive(!isListed);
                gCheck.SetActive(isListed);
                if (isListed)
                {
                    MAgentItem item = mData.GetAgentByName(name);
                    levelAgent.text = "Đ.L cấp " + item.Level;
                    inputNameAgent.text = item.userName;
                    idAgent = item.tenantId.ToString();
                }
            }
            else
            {
                gCancel.SetActive(false);
                gCheck.SetActive(false);
                UILayerController.Instance.ShowLoading();
                SendRequest.SendFindAgentRequest(inputNameAgent.text);
            }
        }
    }

    /// <summary>
    /// Shows the check mark for error zero and the cancel mark otherwise. idAgent is taken from the
    /// response in both cases, but the level is shown only when verified.
    /// </summary>
    public void LoadCheck(MCheckAgent check)
    {
        gCancel.SetActive(check.error != 0);
        gCheck.SetActive(check.error == 0);

        idAgent = check.data.userId;
        if (gCheck.activeSelf)
        {
            levelAgent.text = "Đ.L cấp " + check.data.level;
        }
    }

    /// <summary>
    /// Returns early when the tab is unchanged; the initial None lets the first call apply. The
    /// selected button gets sprite 0 and black text, the other gets sprite 1 and white text.
    /// </summary>
    void LoadTab(Tab tab)
    {
        if (this.tab == tab)
        {
            return;
        }
        this.tab = tab;

        gAgent.SetActive(tab == Tab.Agent);
        gNote.SetActive(tab == Tab.Note);

        bts[0].image.sprite = tab == Tab.Agent ? imgButtons[0] : imgButtons[1];
        bts[1].image.sprite = tab == Tab.Note ? imgButtons[0] : imgButtons[1];

        txtBts[0].color = tab == Tab.Agent ? Color.black : Color.white;
        txtBts[1].color = tab == Tab.Note ? Color.black : Color.white;
    }
}
