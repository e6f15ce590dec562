using UnityEngine;

public class GemBox : MonoBehaviour {
	private int gemId;
	private int count;

	public void Init(int gemId, int count, float x, float y) {
		this.gemId = gemId;
		this.count = count;
		transform.position = new Vector3(x, y, 0);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Opens once and adds its gems to the run.
	/// </summary>
	public void Hit() {
		if (!gameObject.activeSelf) {
			return;
		}
		gameObject.SetActive(false);
		GameController.Instance.AddGem(gemId, count);
	}
}
