using UnityEngine;

public class LineMiniPoker : MonoBehaviour {
	public Animator anim;
	public CardGameCaoThap card;
	private int id;

	/// <summary>
	/// Stores the id and starts the spin; the face is applied later by LoadCard(), from an
	/// animation event.
	/// </summary>
	public void Init(int id) {
		this.id = id;
		anim.SetTrigger("spin");
	}

	public void LoadCard() {
		card.LoadCard(id);
	}

	/// <summary>
	/// Shows a face immediately without animation.
	/// </summary>
	public void LoadCard(int newId) {
		card.LoadCard(newId);
	}

	public void SetAnimStart() {
		anim.SetTrigger("idle");
	}
}
