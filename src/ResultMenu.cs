/*
 * Result screen controller, set as the static Instance in Awake. Init finds its parts by the child
 * names meterText, maxMeterText, BUYPOPUP and CHAR_PANEL, so renaming those children breaks the
 * lookups. ShowResult builds the character panel on first use, hides the buy popup, writes the
 * distance texts and refreshes the buttons. After a run it also shows gem gains and a new-record
 * badge. The remaining methods pass buy-popup, language and store updates on to the right child.
 */
using UnityEngine;

public class ResultMenu : MonoBehaviour {
	public GameObject playButtonObject;
	public GameObject rankingButtonObject;
	public GameObject achievementButtonObject;
	public GameObject gamecenterButtonObject;
	public GameObject gpButton;
	public GameObject maxDistObject;
	public GameObject distObject;
	public GameObject newRecordObject;
	public GameObject toUpdateObject;
	public GameObject creditButton;
	public GameObject optionButton;

	private GameObject buyPopupPanel;
	private GameObject charPanel;

	private BuyPopup buyPopup;
	private PlayerPanel playerPanel;
	private tk2dTextMesh resultMeterText;
	private tk2dTextMesh resultMaxMeterText;

	public static ResultMenu Instance;

	void Awake() {
		Instance = this;
		Init();
	}

	void Init() {
		resultMeterText = transform.Find("meterText").gameObject.GetComponent<tk2dTextMesh>();
		resultMaxMeterText = transform.Find("maxMeterText").gameObject.GetComponent<tk2dTextMesh>();
		buyPopupPanel = transform.Find("BUYPOPUP").gameObject;
		charPanel = transform.Find("CHAR_PANEL").gameObject;

		playerPanel = charPanel.GetComponent<PlayerPanel>();
		buyPopup = buyPopupPanel.GetComponent<BuyPopup>();
		gamecenterButtonObject.SetActive(false);
	}

	public void ShowResult(bool fromPlay) {
		// CreatePlayerPanel returns at once after the first call, so calling it on every result is
		// cheap.
		playerPanel.CreatePlayerPanel();

		buyPopupPanel.SetActive(false);

		resultMeterText.text = string.Format("{0}", GameController.Instance.GetDistance());
		resultMaxMeterText.text = string.Format("{0}", User.Instance.GetMaxDistance());

		playerPanel.UpdatePlayerButtons(fromPlay);

		// The badge appears only after a run, when this run's distance equals the stored maximum.
		if (fromPlay && GameController.Instance.GetDistance() == User.Instance.GetMaxDistance()) {
			newRecordObject.SetActive(true);
			newRecordObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_04"));
		} else {
			newRecordObject.SetActive(false);
		}
	}

	public void ShowBuyPopup(int id) {
		buyPopup.Show(id);
	}

	public bool IsBuyPopupOpen() {
		// The popup counts as open whenever its GameObject is active.
		return buyPopup.gameObject.activeSelf;
	}

	public void CloseBuyPopup() {
		buyPopup.OnCloseClick();
	}

	public void UpdateLang() {
		maxDistObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get("max_distance");
		distObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get("distance");
		toUpdateObject.GetComponent<tk2dTextMesh>().text = Lang.Instance.Get("to_be_updated");
		playButtonObject.GetComponent<tk2dSprite>().SetSprite(Lang.Instance.GetResource("result_00"));
	}

	public void UpdateWithIAB() {
		buyPopup.UpdateWithIAB();
	}

	public void UpdateGooglePlayButton(bool show) {
		// gpButton may be left unassigned, so the call is skipped rather than failing.
		if (gpButton != null) {
			gpButton.SetActive(show);
		}
	}
}
