/*
 * Renders one row of a history list for five kinds of history. Each kind has its own Init overload
 * that formats up to five values and passes a layout index to LoadData. LoadData alternates the
 * background by row index and places each value's Text at that layout's x positions. Only reward
 * rows enable the button. Clicking one opens a popup whose choice copies either a dial syntax or
 * the card code and serial to the clipboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILHistoryItem : MonoBehaviour
{
    public Image imgBg;
    public Text[] txtContents;
    public Color[] colorBgs;
    public Button btItem;
    public UILHistoryItemSetting[] xPosSetting;

    /// <summary>
    /// Card code and serial with '-', '_' and '.' removed, set only by the reward Init.
    /// </summary>
    private string moblieCardId;
    private string moblieCardSeri;

    public void ButtonItemClickListener()
    {
        string message = "<size=28>Mã thẻ: " + moblieCardId + ". Seri: " + moblieCardSeri + "\n\n " + "</size>" + "<size=24>- [LƯU MÃ NẠP] để sao chép cú pháp nạp tiền.\n - [LƯU THẺ] để sao chép Mã Thẻ và Seri vào máy.</size>";
        LPopup.OpenPopup("THÔNG BÁO", message, "LƯU MÃ NẠP", "LƯU THẺ", OnPopupActionTransRewardSuccess, true);
    }

    public void OnPopupActionTransRewardSuccess(bool isOk)
    {
        string copyText = string.Empty;
        if (isOk)
        {
            // OK copies the pin in dial form, so pin 1234 gives *100*1234#. The other choice
            // copies both the code and the serial.
            copyText = "*100*" + moblieCardId + "#";
            NotifyController.Instance.Init("Sao chép cú pháp nạp tiền thành công! Bấm trình quay số rồi dán để nạp thẻ!", NotifyController.TypeNotify.Success);
        }
        else
        {
            copyText = "Mã thẻ: " + moblieCardId + "\n" + "Seri: " + moblieCardSeri;
            NotifyController.Instance.Init("Sao chép thành công", NotifyController.TypeNotify.Success);
        }

        Common.CopyToClipboard(copyText);
    }

    public void Init(MHistoryPlayGameGW data, int index)
    {
        // Non-reward rows disable the button, so only card rows open the popup.
        btItem.enabled = false;
        LoadData(0, index,
              data.GetDateTime().ToString("dd/MM/yyy HH:mm:ss"),
              data.GetIDVan(),
              data.GetMoney(),
              Common.ConvertStringMoney(data.TransactionNewAmount),
              null);
    }

    public void Init(MHistoryPurchaseGW data, int index)
    {
        btItem.enabled = false;
        LoadData(1, index,
              data.GetDateTime().ToString("dd/MM/yyy HH:mm:ss"),
              Common.ConvertStringMoney(double.Parse(data.MobileCardOriginalAmount)),
              Common.ConvertStringMoney(double.Parse(data.MobileCardAmount)),
              data.MobileCardPartnerName,
              null);
    }

    public void Init(MHistoryRewardGW data, int index)
    {
        // Separators are stripped for copying, so 12-34.56 becomes 123456, while the row still
        // shows the raw codes.
        moblieCardId = data.UserProductPriceProductPinCode.Replace("-", string.Empty).Replace("_", string.Empty).Replace(".", string.Empty);
        moblieCardSeri = data.UserProductPriceProductSeriCode.Replace("-", string.Empty).Replace("_", string.Empty).Replace(".", string.Empty);
        btItem.enabled = true;
        LoadData(2, index,
             data.GetDateTime().ToString("dd/MM/yyy HH:mm:ss"),
             data.UserProductPriceProductSeriCode,
             Common.ConvertStringMoney(data.UserProductPriceProductOriginalAmount),
             data.UserProductPriceProductName,
             data.UserProductPriceProductPinCode);
    }

    public void Init(MHistoryTransferGoGW data, int index)
    {
        btItem.enabled = false;
        LoadData(3, index,
               data.GetDateTime().ToString("dd/MM/yyy HH:mm:ss"),
              Common.ConvertStringMoney(data.Amount),
              Common.ConvertStringMoney(data.OriginalAmount),
              data.TransGuid,
              data.GetNote());
    }

    public void Init(MHistoryTransfer data, int index)
    {
        btItem.enabled = false;
        LoadData(4, index,
              data.GetDateTime().ToString("dd/MM/yyy HH:mm:ss"),
            data.TransactionTransferFromWalletName,
            string.Empty,
            Common.ConvertStringMoney(data.TransactionTransferAmount),
            data.TransactionTransferToWalletName);
    }

    private void LoadData(int setting, int index, params string[] values)
    {
        // Even indices use colorBgs[0] and odd ones colorBgs[1], which gives striped rows.
        imgBg.color = (index % 2 == 0) ? colorBgs[0] : colorBgs[1];
        // setting picks the layout and matches the Init overloads in order: 0 play, 1 purchase, 2
        // reward, 3 GO transfer, 4 transfer.
        float[] xPositions = xPosSetting[setting].xPosText;
        // values[i] fills txtContents[i], so txtContents and xPosText need at least as many
        // entries as values. A null or empty value hides its Text, as with the empty second value
        // for MHistoryTransfer.
        for (int i = 0; i < values.Length; i++)
        {
            string value = values[i];
            Text txt = txtContents[i];
            if (string.IsNullOrEmpty(value))
            {
                txt.gameObject.SetActive(false);
            }
            else
            {
                txt.gameObject.SetActive(true);
                // Only x changes; y is kept and z is set to 0.
                txt.transform.localPosition = new Vector3(xPositions[i], txt.transform.localPosition.y, 0f);
                txt.text = value;
            }
        }
    }

    /// <summary>
    /// Serializable so the x positions for each layout can be set in the inspector.
    /// </summary>
    [System.Serializable]
    public class UILHistoryItemSetting
    {
        public float[] xPosText;

    }
}
