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
		// Needs an EventTrigger on the same object; listeners are added here rather than in the
		// inspector.
		EventTrigger component = GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback.AddListener(delegate(BaseEventData data)
		{
			OnPointerEnter((PointerEventData)data);
		});
		EventTrigger.Entry entry2 = new EventTrigger.Entry();
		entry2.eventID = EventTriggerType.PointerExit;
		entry2.callback.AddListener(delegate(BaseEventData data)
		{
			OnPointerExit((PointerEventData)data);
		});
		component.triggers.Add(entry);
		component.triggers.Add(entry2);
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
			// The delay lets the close animation play before hiding; it should match that clip's
			// length.
			StartCoroutine(WaitHideInfo());
		}
	}

	private IEnumerator WaitHideInfo()
	{
		yield return new WaitForSeconds(0.6f);
		gInfo.SetActive(value: false);
	}
}
