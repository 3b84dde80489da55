using System.Collections;
using UnityEngine;

/// <summary>
/// Vòng quay may mắn: one spin request per press at the chosen stake; the wheel turns to the slot
/// the server picked, then shows the message and the new balance and jackpot.
/// </summary>
public class LGameLuckySpin : LGameMiniSpin
{
    public Transform transWheel;

    /// <summary>
    /// Số ô trên vòng quay; MLuckySpinData.GetResultIdx gives 0-9.
    /// </summary>
    public int numberSlot = 10;
    public float timeSpin = 3f;

    private MLuckySpinData mData;

    protected override ESGameCode GameCode
    {
        get { return ESGameCode.LuckySpin; }
    }

    protected override WebServiceCode.Code PlayCode
    {
        get { return WebServiceCode.Code.LuckySpin; }
    }

    protected override WebServiceCode.Code RankCode
    {
        get { return WebServiceCode.Code.GetRankVQMM; }
    }

    public void ButtonPlayClickListener()
    {
        btPlay.interactable = false;
        gStatus.SetActive(false);
        idxLastBet = idxBet;
        SendRequest.SendLuckySpinRequest(bet[idxBet]);
    }

    protected override void OnPlayResponse(string data)
    {
        MLuckySpinData res = JsonUtility.FromJson<MLuckySpinData>(data);
        // Without a wheel slot no spin happened; only the message is shown.
        if (res.GetResultIdx() < 0)
        {
            ShowRefused(res.msg);
            return;
        }
        mData = res;
        StartRound(mData.soTienCuoc, Spin(mData.GetResultIdx()));
    }

    private IEnumerator Spin(int slot)
    {
        spinning = true;
        float start = transWheel.localEulerAngles.z % 360f;
        // Năm vòng rồi dừng ở ô trúng, ô 0 ở trên cùng.
        float end = 360f * 5 + slot * (360f / numberSlot);
        float time = 0f;
        while (time < timeSpin)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / timeSpin);
            // Chậm dần về cuối.
            float angle = Mathf.Lerp(start, end, 1f - (1f - t) * (1f - t));
            transWheel.localEulerAngles = new Vector3(0f, 0f, angle);
            yield return null;
        }

        string msg = mData.msg;
        if (!string.IsNullOrEmpty(mData.moneyAdd) && mData.moneyAdd != "0")
        {
            msg += ": " + mData.moneyAdd;
        }
        ShowStatus(msg);

        EndRound(mData.GetUserMoney, mData.GetJackpot);
    }
}
