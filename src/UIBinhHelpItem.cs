/*
 * One help slot that shows a name and an info text, with an info panel that appears on pointer
 * enter and closes on pointer exit. Start adds both handlers to the EventTrigger already on this
 * object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIBinhHelpItem : MonoBehaviour
{
	public Text txtName;

	public Text txtInfo;

	public GameObject gInfo;

	public void Init(string name, string info)
	{
		txtName.text = name;
		txtInfo.text = info;
	}

	private void Start()
	{
		EventTrigger trigger = GetComponent<EventTrigger>();
		EventTrigger.Entry enterEntry = new EventTrigger.Entry();
		enterEntry.eventID = EventTriggerType.PointerEnter;
		enterEntry.callback.AddListener(delegate(BaseEventData data)
		{
			OnPointerEnter((PointerEventData)data);
		});
		EventTrigger.Entry exitEntry = new EventTrigger.Entry();
		exitEntry.eventID = EventTriggerType.PointerExit;
		exitEntry.callback.AddListener(delegate(BaseEventData data)
		{
			OnPointerExit((PointerEventData)data);
		});
		trigger.triggers.Add(enterEntry);
		trigger.triggers.Add(exitEntry);
	}

	public void OnPointerEnter(PointerEventData data)
	{
		if (!gInfo.activeSelf)
		{
			gInfo.SetActive(value: true);
		}
	}

	public void OnPointerExit(PointerEventData data)
	{
		if (gInfo.activeSelf)
		{
			gInfo.GetComponent<Animator>().SetTrigger("Close");
			// The panel stays active for 0.6 seconds so that its Close animation can play before
			// it is deactivated.
			StartCoroutine(WaitHideInfo());
		}
	}

	private IEnumerator WaitHideInfo()
	{
		yield return new WaitForSeconds(0.6f);
		gInfo.SetActive(value: false);
	}
}
