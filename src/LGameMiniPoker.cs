/*
 * Runs a mini poker panel where the player picks one of several bet amounts and presses play to
 * send a round request. The web service response then starts a coroutine that reveals the cards
 * one at a time and shows either a jackpot effect or a result message. It also refreshes the coin
 * balance and the jackpot counter. Responses are received only while the layer is shown. Init must
 * run first, because it fills the bet list and picks the starting bet. In auto mode, each round
 * starts the next one after a pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LGameMiniPoker : UILayer
{
	[Space(20)]
	public XOTextValueChange txtHu;
	public Text txtStatus;
	public GameObject gStatus;
	public Text txtBonus;
	public GameObject gBonus;
	public Transform transJackpot;
	public Button btPlay;
	public Toggle toggleAuto;
	public List<Button> imgButtonBet;
	public List<Text> txtButtonBet;
	public Sprite[] sprButton;

	private int idxBet;
	/// <summary>
	/// Holds the bet that was active when the request was sent, so the returned jackpot is stored
	/// for that bet even if the player switches bets during the spin.
	/// </summary>
	private int idxLastBet;
	private List<int> bet = new List<int>();

	public List<LineMiniPoker> cards;
	private bool isAuto;

	private MMiniPokerData mData;
	private MGameMiniData mGameData;
	Jackpot jackPot;
	private DateTime lastUpdateMoney;

	private bool spinning;

	/// <summary>
	/// Jackpot multiplier for the selected bet; it is 1 when there is no bonus.
	/// </summary>
	private int multiXHu;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;
	}

	public override void HideLayer()
	{
		base.HideLayer();
		toggleAuto.isOn = false;
		isAuto = false;
		WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;
		if (jackPot != null)
		{
			Destroy(jackPot.gameObject);
			jackPot = null;
		}
	}

	public void ButtonPlayClickListener()
	{
		if (jackPot != null)
		{
			Destroy(jackPot.gameObject);
			jackPot = null;
		}
		// Stays disabled until the round ends or the request is rejected.
		btPlay.interactable = false;
		idxLastBet = idxBet;
		SendRequest.SendMiniPokerPlayRequest(bet[idxBet]);
	}

	public void ButtonBetClickListener(int idx)
	{
		idxBet = idx;
		SelectButton();
	}

	public void ButtonRankClickListener()
	{
		UILayerController.Instance.ShowLoading();
		SendRequest.SendRankMiniGame(ESGameCode.MiniPoker, WebServiceCode.Code.GetRankMiniPoker);
	}

	public void ButtonHistoryClickListener()
	{
		UILayerController.Instance.ShowLoading();
		((LHistoryLuckySpin)UILayerController.Instance.ShowLayer(UILayerKey.LHistoryLuckySpin)).Init(ESGameCode.MiniPoker);
	}

	public void ButtonTutClickListener()
	{
		Common.ShowWebView("http://minigame.example/vi/Home/GuideGame/4", "MINI POKER");
	}

	public void ButtonToggleClickListener()
	{
		// If a round is already running, the end of that round reads this flag and starts the next
		// round.
		isAuto = !isAuto;
		if (isAuto && btPlay.interactable)
		{
			ButtonPlayClickListener();
		}
	}

	public void ButtonCloseClickListener()
	{
		if (spinning)
		{
			LPopup.OpenPopupTop("THÔNG BÁO", "Vui lòng đợi lượt quay kết thúc!");
			return;
		}
		Close();
	}

	private void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
	{
		switch (code)
		{
			case WebServiceCode.Code.MiniPokerGame:
				if (status == WebServiceStatus.Status.OK)
				{
					MMiniPokerData response = JsonUtility.FromJson<MMiniPokerData>(data);
					// An empty item means the server refused the round. Auto mode stops and the
					// controls come back.
					if (string.IsNullOrEmpty(response.item))
					{
						ShowStatus(response.msg);
						toggleAuto.isOn = false;
						isAuto = false;
						btPlay.interactable = true;
						imgButtonBet.ForEach(a => a.enabled = true);
						return;
					}
					mData = response;
					lastUpdateMoney = DateTime.Now;
					// Takes the stake off the local balance right away. The timestamp lets
					// LoadCard decide later whether to overwrite it with the server balance.
					Database.Instance.UpdateUserCoin(Database.Instance.UserInfo().coin - mData.soTienCuoc, true);
					StartCoroutine(LoadCard(mData.GetListItem()));
				}
				else
				{
					ReloadGame();
				}
				break;
			case WebServiceCode.Code.GetTopJackpot:
				if (status == WebServiceStatus.Status.OK)
				{
					LoadEvent();
				}
				break;
		}
	}

	public void Init(MGameMiniData mData)
	{
		mGameData = mData;
		ReloadGame();
		// Bets are filled only on the first Init; later calls keep the bets and the current
		// selection.
		if (bet == null || bet.Count <= 0)
		{
			for (int i = 0; i < mData.datas.Count; i++)
			{
				bet.Add(mData.datas[i].money_bet);
			}
			System.Random rnd = new System.Random();
			// Picks five distinct ids from 1 to 49 for the cards shown before the first round;
			// cards[i] reads from this list.
			var randomList = Enumerable.Range(1, 49).OrderBy(x => rnd.Next()).Take(5).ToList();

			for (int i = 0; i < cards.Count; i++)
			{
				cards[i].LoadCard(randomList[i]);
			}
			int count = bet.Count;
			for (int i = 0; i < txtButtonBet.Count; i++)
			{
				if (i < count)
				{
					imgButtonBet[i].gameObject.SetActive(true);
					txtButtonBet[i].text = Common.ConvertSubMoneyString(double.Parse(bet[i].ToString()), 3, false);
				}
				else
				{
					imgButtonBet[i].gameObject.SetActive(false);
				}
			}
			// Starts on the middle bet. For example, 4 bets gives floor(2.0) = index 2, and 3 bets
			// gives index 1.
			idxBet = (int)Math.Floor(count / 2d);
		}
		cards.ForEach(a => a.SetAnimStart());
		SelectButton();
		gStatus.SetActive(false);
	}

	private void SelectButton()
	{
		imgButtonBet.ForEach(a => a.image.sprite = sprButton[0]);
		imgButtonBet[idxBet].image.sprite = sprButton[1];
		txtButtonBet.ForEach(a => a.color = Color.black);
		txtButtonBet[idxBet].color = Color.white;
		LoadEvent();
	}
	public void LoadEvent()
	{
		WSTopJackpot dataTop = MenuTopJackpot.Instance.top;
		if (dataTop != null && dataTop.data != null)
		{
			// Stores each returned jackpot on the bet whose amount matches RoomBet. It keeps only
			// the selected bet's item for the multiplier check.
			List<WSTopJackpotItem> data = dataTop.GetDataByIdGame((int)ESCategory.TableGames, 4);
			WSTopJackpotItem item = null;
			foreach (var itemData in data)
			{

				int idxFind = bet.IndexOf(itemData.RoomBet);
				if (idxFind >= 0)
				{
					mGameData.datas[idxFind].jackpot = itemData.Amount;
					if (idxFind == idxBet)
					{
						item = itemData;
					}
				}
			}
			if (item != null && item.Multiple > 1)
			{
				// Refreshes the bonus label only when it was hidden or the multiplier changed.
				if (!gBonus.activeSelf || multiXHu != item.Multiple)
				{
					multiXHu = item.Multiple;
					gBonus.SetActive(true);
					txtBonus.gameObject.SetActive(true);
					txtBonus.text = "X" + item.Multiple;
				}
				UpdateJackpot();
				return;
			}
		}
		multiXHu = 1;
		gBonus.SetActive(false);
		txtBonus.gameObject.SetActive(false);
		UpdateJackpot();
	}
	public void UpdateJackpot()
	{
		// For example, a stored jackpot of 1,000,000 with an X2 bonus shows 2,000,000.
		txtHu.UpdateNumber(mGameData.datas[idxBet].jackpot * multiXHu);
	}

	public void ReloadGame()
	{
		btPlay.gameObject.SetActive(true);
		btPlay.interactable = true;
		toggleAuto.isOn = false;
		isAuto = false;
		multiXHu = 1;
		imgButtonBet.ForEach(a => a.enabled = true);
	}

	private void ShowStatus(string msg)
	{
		txtStatus.text = msg;
		gStatus.SetActive(true);
	}

	public IEnumerator LoadCard(List<int> ids)
	{
		spinning = true;
		for (int i = 0; i < cards.Count; i++)
		{
			cards[i].Init(ids[i]);
			// Staggers each card by 0.25 s so they are revealed one after another.
			yield return new WaitForSeconds(0.25f);
		}
		yield return new WaitForSeconds(0.4f);
		// A result of 9 plays the jackpot effect instead of the status text. A result of 0 shows
		// the message without an amount.
		if (mData.result == 9)
		{
			jackPot = Jackpot.Create(transJackpot);
			jackPot.InitJackPot(mData.moneyAdd, canvas.sortingOrder);
		}
		else
		{
			string msg = mData.msg;
			if (mData.result != 0)
			{
				msg += ": " + Common.ConvertStringMoney(mData.moneyAdd);
			}
			ShowStatus(msg);
		}
		if (Database.Instance.CanUpdateMoney(lastUpdateMoney))
		{
			Database.Instance.UpdateUserCoin(mData.GetUserMoney());
		}
		// Uses idxLastBet so the new jackpot value lands on the bet that was actually played.
		mGameData.datas[idxLastBet].jackpot = mData.GetJackPostMoney();
		UpdateJackpot();

		// Cleared before the 4 s pause, so the panel can be closed while the result is still on
		// screen.
		spinning = false;
		yield return new WaitForSeconds(4f);
		// Auto mode replays straight away, which keeps the bet buttons and play button locked
		// between rounds.
		if (isAuto)
		{
			ButtonPlayClickListener();
		}
		else
		{
			btPlay.interactable = true;
			imgButtonBet.ForEach(a => a.enabled = true);
		}
	}
}
