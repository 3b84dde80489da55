using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Đá quý: a 3x3 gem slot played over the web service. One request per press at the chosen stake
/// on the chosen lines; the answer's nine gems are laid out, the winning lines lit, then the
/// message, balance and jackpot are shown.
/// </summary>
public class LGameDaQuy : LGameMiniSpin
{
    public Transform transJackpot;

    /// <summary>
    /// Chín ô, đọc theo hàng như MGameDaQuyItem.GetItems trả về.
    /// </summary>
    [Space(10)]
    public List<Image> imgItems;
    /// <summary>
    /// Hình viên đá theo mã viên đá của server.
    /// </summary>
    public Sprite[] sprItems;
    /// <summary>
    /// Đường thắng, theo số đường 1..n.
    /// </summary>
    public List<GameObject> gLines;
    public int numberLine = 8;

    private MGameDaQuyItem mData;
    private Jackpot jackPot;

    protected override ESGameCode GameCode
    {
        get { return ESGameCode.DaQuy; }
    }

    protected override WebServiceCode.Code PlayCode
    {
        get { return WebServiceCode.Code.DaQuyGame; }
    }

    protected override WebServiceCode.Code RankCode
    {
        get { return WebServiceCode.Code.GetRankDaQuy; }
    }

    public override void HideLayer()
    {
        base.HideLayer();
        ClearJackpot();
    }

    public override void Init(MGameMiniData mData)
    {
        base.Init(mData);
        gLines.ForEach(a => a.SetActive(false));
    }

    /// <summary>
    /// Chơi tất cả các đường, gửi dạng "1-2-...-n" như đường thắng server trả về.
    /// </summary>
    public void ButtonPlayClickListener()
    {
        ClearJackpot();
        btPlay.interactable = false;
        gStatus.SetActive(false);
        gLines.ForEach(a => a.SetActive(false));
        idxLastBet = idxBet;
        SendRequest.SendDiamonRequest(bet[idxBet], string.Join("-", Enumerable.Range(1, numberLine)));
    }

    protected override void OnPlayResponse(string data)
    {
        MGameDaQuyItem res = JsonUtility.FromJson<MGameDaQuyItem>(data);
        // Without gems no round was played; only the message is shown.
        if (string.IsNullOrEmpty(res.diamond_mobile))
        {
            ShowRefused(res.msg);
            return;
        }
        mData = res;
        StartRound(mData.soTienCuoc, ShowResult());
    }

    private IEnumerator ShowResult()
    {
        spinning = true;
        List<int> items = mData.GetItems();
        // Lật từng ô một.
        for (int i = 0; i < imgItems.Count && i < items.Count; i++)
        {
            if (items[i] >= 0 && items[i] < sprItems.Length)
            {
                imgItems[i].sprite = sprItems[items[i]];
            }
            yield return new WaitForSeconds(0.15f);
        }

        foreach (int line in mData.GetLines())
        {
            if (line >= 1 && line <= gLines.Count)
            {
                gLines[line - 1].SetActive(true);
            }
        }

        if (mData.is_jackpot)
        {
            jackPot = Jackpot.Create(transJackpot);
            jackPot.InitJackPot(mData.moneyAdd, canvas.sortingOrder);
        }
        else
        {
            string msg = mData.msg;
            if (mData.moneyAdd > 0)
            {
                msg += ": " + Common.ConvertStringMoney(mData.moneyAdd);
            }
            ShowStatus(msg);
        }

        EndRound(mData.GetUserMoney, mData.GetJackPostMoney);
    }

    private void ClearJackpot()
    {
        if (jackPot != null)
        {
            Destroy(jackPot.gameObject);
            jackPot = null;
        }
    }
}
