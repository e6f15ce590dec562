/*
 * Reusable yes/no dialog. ShowPopup localizes the button sprites and message, stores the two
 * callbacks and opens it. The message component is looked up once and cached. Yes always runs its
 * callback and never closes the dialog itself. No closes it when no callback was given and
 * otherwise leaves closing to the callback.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	public GameObject yesObject;
	public GameObject noObject;
	public tk2dTextMesh messageTextObject;

	public delegate void OnYesClick();
	public delegate void OnNoClick();
	public OnYesClick onYesClick;
	public OnNoClick onNoClick;
	private tk2dTextMesh messageText;
	private bool isOpen;

	void Start () {
	}

	public bool IsOpen() {
		return isOpen;
	}

	public void ShowPopup(string messageID, OnYesClick cYes, OnNoClick cNo) {
		yesObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_yes"));
		noObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("ui_no"));
		onYesClick = cYes;
		onNoClick = cNo;
		gameObject.SetActive(true);
		if (messageText == null) {
			messageText = messageTextObject.GetComponent<tk2dTextMesh>();
		}
		// messageID is a language key, not the text shown.
		messageText.text = Lang.Instance.Get(messageID);
		isOpen = true;
	}

	public void ClosePopup() {
		gameObject.SetActive(false);
		isOpen = false;
	}

	private void YesClicked() {
		onYesClick();
	}

	public void NoClicked() {
		if (onNoClick == null) {
			ClosePopup();
		} else {
			onNoClick();
		}
	}
}
