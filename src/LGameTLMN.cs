using System.Collections;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// Bàn Tiến Lên Miền Nam (và Tiến Lên 123). The table plays like Sam: the same room flow, seats,
/// turns, discards and game over, so it takes all of that from LGameSam. What differs: a hand has
/// 13 cards and there is no báo sâm.
/// </summary>
public class LGameTLMN : LGameSam
{
    private const int NUMBER_CARD = 13;

    protected override void OnExtensionResponse(BaseEvent resData)
    {
        base.OnExtensionResponse(resData);

        SFSObject sfo = (SFSObject)resData.Params["params"];
        if (sfo.GetUtfString("command") == "dealCard")
        {
            StartCoroutine(WaitDealDone());
        }
    }

    /// <summary>
    /// Runs after LGameSam's own deal wait (0.8 s), which counts 10 cards per seat and offers báo
    /// sâm; here the count becomes 13 and the báo sâm buttons go away.
    /// </summary>
    private IEnumerator WaitDealDone()
    {
        yield return new WaitForSeconds(1f);

        uiPlayers.ForEach(a =>
        {
            a.SetCountCard(NUMBER_CARD);
        });
        gButtonBaoSam.SetActive(false);
        gButtonHuySam.SetActive(false);
    }

    public void OnActionAddCardTLMNListener(CardItem card, bool isChoose)
    {
        OnActionAddCardSamListener(card, isChoose);
    }

    public void OnActionAddCardTLMN123Listener(CardItem card, bool isChoose)
    {
        OnActionAddCardSamListener(card, isChoose);
    }
}
