/*
 * Adds to InputField a serialized event that fires when the on-screen keyboard reports Done.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class XOInputField : InputField
{
	[SerializeField]
	private KeyboardDoneEvent m_keyboardDone = new KeyboardDoneEvent();
	public KeyboardDoneEvent onKeyboardDone
	{
		get
		{
			return this.m_keyboardDone;
		}
		set
		{
			this.m_keyboardDone = value;
		}
	}

	[Serializable]
	public class KeyboardDoneEvent : UnityEvent
	{

	}

	void Update()
	{
		// Polled every frame, so listeners fire on each frame in which the keyboard exists and
		// reports Done.
		if (this.m_Keyboard != null && this.m_Keyboard.status == TouchScreenKeyboard.Status.Done)
		{
			this.m_keyboardDone.Invoke();
		}
	}
}
