using UnityEngine;

public class IngameUI : MonoBehaviour {
	public static IngameUI Instance;

	public GameObject skillButton;

	[HideInInspector]
	public bool isLeft;
	[HideInInspector]
	public bool isRight;
	/// <summary>
	/// Set when space goes down; the hero clears it when he jumps.
	/// </summary>
	[HideInInspector]
	public bool isJump;

	void Awake() {
		Instance = this;
	}

	public void CheckMoveControl() {
		isLeft = Input.GetKey(KeyCode.LeftArrow);
		isRight = Input.GetKey(KeyCode.RightArrow);
		if (Input.GetKeyDown(KeyCode.Space)) {
			isJump = true;
		}
	}

	void OnSkillClick() {
		GameController.Instance.StartSkill();
	}
}
