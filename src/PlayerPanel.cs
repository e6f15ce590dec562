/*
 * Two-page character selector. Page 0 holds CHAR_COUNT real buttons, and page 1 holds 8 dummy
 * buttons one screen width to the right in world units. The arrows slide the whole panel between
 * pages over 0.5 s and keep touch off until the slide ends. UpdateSelection moves the select box,
 * commits unlocked characters to GameController and remembers the previous selection when a locked
 * one is picked. Other classes reach it through the static Instance set in Awake.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class PlayerPanel : MonoBehaviour {
	public GameObject playerButtonPrefab;
	public GameObject leftArrow;
	public GameObject rightArrow;
	public GameObject selectBox;
	
	private List<PlayerButton> playerButtons;
	[HideInInspector]
	public PlayerButton prevPlayerButton;
	[HideInInspector]
	public PlayerButton selectedPlayerButton;
	public static PlayerPanel Instance;

	private int page;
	private bool isLoaded;

	void Awake() {
		playerButtons = new List<PlayerButton>();
		isLoaded = false;
		Instance = this;
	}

	void Start() {
	}

	void Update() {
	}

	private void OnLeftClick() {
		if (!GameController.Instance.touchAllowed) { return; }
		MoveTo(0);
	}

	private void OnRightClick() {
		if (!GameController.Instance.touchAllowed) { return; }
		MoveTo(1);
	}

	private void MoveTo(int page) {
		// Asking for the page already shown does nothing, so a repeated arrow tap does not restart
		// the tween or disable touch.
		if (this.page == page) { return; }

		this.page = page;
		if (page == 1) {
			// Moving left by SCREEN_WIDTH / CAMERA_SCALE brings the dummy page, which was built
			// that far to the right, into view.
			gameObject.transform.DOMove(new Vector3(-GameController.SCREEN_WIDTH / GameController.CAMERA_SCALE, 0, 0), 0.5f).OnComplete(_Moved);
			leftArrow.SetActive(false);
			rightArrow.SetActive(false);
			// Touch and both arrows stay off during the 0.5 s slide; _Moved shows the other page's arrow.
			GameController.Instance.touchAllowed = false;
		} else if (page == 0) {
			gameObject.transform.DOMove(new Vector3(0, 0, 0), 0.5f).OnComplete(_Moved);
			leftArrow.SetActive(false);
			rightArrow.SetActive(false);
			GameController.Instance.touchAllowed = false;
		}
	}

	private void _Moved() {
		leftArrow.SetActive(page == 1);
		rightArrow.SetActive(page == 0);
		GameController.Instance.touchAllowed = true;
	}

	private void Init() {

	}

	public void CreatePlayerPanel() {
		if (isLoaded) { return; }
		float gap = 1.4f;
		// xpos is 1.4 * -3.5 = -4.9, so slots 0 to 7 sit from -4.9 to 4.9, centred on 0.
		float xpos = gap * -7.0f / 2.0f;
		for (int i = 0; i < GameConfig.CHAR_COUNT; i++) {
			GameObject pb = Instantiate(playerButtonPrefab) as GameObject;
			pb.transform.parent = gameObject.transform;
			pb.transform.position = new Vector3(xpos + gap * i, 1, 0);
			PlayerButton cb = pb.GetComponent<PlayerButton>();
			cb.SetData(i);
			playerButtons.Add(cb);
		}

		// Runs before the dummies exist, so only real buttons are compared on the first selection.
		UpdateSelection(GameController.Instance.GetPlayerID(), false);

		for (int i = 0; i < 8; i++) {
			GameObject pb = Instantiate(playerButtonPrefab) as GameObject;
			pb.transform.parent = gameObject.transform;
			pb.transform.position = new Vector3(xpos + gap * i + GameController.SCREEN_WIDTH/GameController.CAMERA_SCALE, 1, 0);
			PlayerButton cb = pb.GetComponent<PlayerButton>();
			cb.SetDummy();
			playerButtons.Add(cb);
		}
		page = 0;
		leftArrow.SetActive(false);
		isLoaded = true;
	}

	/// <summary>
	/// Every button whose id does not match is deselected; dummies ignore this because they have no
	/// data. For a locked id, prevPlayerButton is set before selectedPlayerButton changes, so it
	/// keeps the earlier choice. An unlocked id becomes the active player right away.
	/// </summary>
	public void UpdateSelection(int id, bool showPopup) {
		foreach (PlayerButton pb in playerButtons) {
			if (pb.GetID() == id) {
				selectBox.transform.position = pb.gameObject.transform.position + new Vector3(0, 0.3f, 0);
				pb.SetSelected(true);

				if (showPopup) {
					ResultMenu.Instance.ShowBuyPopup(pb.GetID());
				}

				if (User.Instance.GetPlayerLevel(id) >= 1) {
					prevPlayerButton = null;
					GameController.Instance.SetPlayerID(id);
				} else {
					prevPlayerButton = selectedPlayerButton;
				}
				selectedPlayerButton = pb;
			} else {
				pb.SetSelected(false);
			}
		}
	}

	public void UpdatePlayerButtons(bool fromPlay) {
		foreach (PlayerButton pb in playerButtons) {
			pb.UpdateData();
			// Only real buttons have ids of 0 or more, so dummies get refreshed but never show
			// gems.
			if (fromPlay && pb.GetID() >= 0) {
				pb.ShowGainedGem(GameController.Instance.GetGemCount(pb.GetID()));
			}
		}
	}
}
