/*
 * Edits a slot configuration's stop settings (a jackpot-stop flag and a money threshold) in a
 * popup. ShowPopup must run first: it stores the result callback, caches the user info and the
 * config object, and fills the toggle and input from the config. OK writes the edited values back
 * into that same config object, saves local data and reports true. Cancel only closes and reports
 * false. The money field is clamped to the user's coin balance as it is edited.
 */
using UnityEngine;
using UnityEngine.UI;

public class LSlotRunBackground : UILayer
{
	public Toggle toggleJackpot;
	public InputField inputMoney;

	/// <summary>
	/// Set by ShowPopup. It receives true after OK and false after Cancel, and both buttons invoke
	/// it directly, so ShowPopup must have run first.
	/// </summary>
	System.Action<bool> ResultAction;

	MUserLogin mUserInfo;
	DLocalSlotConfig slotConfig;

	public override void StartLayer ()
	{
		base.StartLayer ();
	}

	public override void ShowLayer ()
	{
		base.ShowLayer ();
	}

	public override void ReloadLayer ()
	{
		base.ReloadLayer ();
	}

	public override void EnableLayer ()
	{
		base.EnableLayer ();
	}

	public override void DisableLayer ()
	{
		base.DisableLayer ();
	}

	public override void HideLayer ()
	{
		base.HideLayer ();
	}

	public void BtOkClickListener ()
	{
		Close ();

		// This is the object passed to ShowPopup, so the caller sees the new values through its
		// own reference before the callback fires.
		slotConfig.isJackpotStop = toggleJackpot.isOn;
		slotConfig.moneyStop = Common.ConvertStringMoneyToDouble (inputMoney.text);
		Database.Instance.SaveLocalData ();

		ResultAction (true);

		XOAnalyticsManager.Instance.TrackNoParam("click_slot_quayan");
	}

	public void BtCancelClickListener ()
	{
		Close ();
		ResultAction (false);
	}

	public void InputFieldValueChange ()
	{
		if (string.IsNullOrEmpty (inputMoney.text)) {
			inputMoney.text = "0";
			return;
		}

		double curNum = Common.GetInputFieldNumber (inputMoney.text);
		// Values above the balance are replaced by the balance with its fraction dropped. For
		// example, coin 1500.7 and input 2000 gives 1500.
		curNum = curNum > mUserInfo.coin ? System.Math.Truncate (mUserInfo.coin) : curNum;
		inputMoney.text = Common.ConvertStringMoney (curNum);
		// Rewriting the text moves the caret, so it is put back at the end.
		inputMoney.MoveTextEnd (false);
	}

	public void ShowPopup (System.Action<bool> action, DLocalSlotConfig slotConfig)
	{
		ResultAction = action;
		mUserInfo = Database.Instance.UserInfo ();
		this.slotConfig = slotConfig;
		toggleJackpot.isOn = slotConfig.isJackpotStop;
		inputMoney.text = Common.ConvertStringMoney (slotConfig.moneyStop);
	}
}
