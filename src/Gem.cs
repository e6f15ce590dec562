/*
 * A pickup that Init places and activates at x, y with a gem id, playing the clip named from that
 * id, e.g. gem 2 plays gem2Clip; GetID returns the id.
 */
using UnityEngine;

public class Gem : MonoBehaviour {
	private int gemId;

	public void Init(int gemId, float x, float y) {
		this.gemId = gemId;
		transform.position = new Vector3(x, y, 0);
		gameObject.SetActive(true);
		GetComponent<tk2dSpriteAnimator>().Play(string.Format("gem{0}Clip", gemId));
	}

	public int GetID() {
		return gemId;
	}

	/// <summary>
	/// True once; then the gem is gone.
	/// </summary>
	public bool Hit() {
		if (!gameObject.activeSelf) {
			return false;
		}
		gameObject.SetActive(false);
		return true;
	}
}
