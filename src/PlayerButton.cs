/*
 * Shows one character slot on the result screen in one of three states: an unlocked character
 * animating on a platform, a locked silhouette, or a dummy placeholder with no data. Awake caches
 * components from the assigned child objects, so every prefab field must be set. Clicks go to
 * PlayerPanel.UpdateSelection, which calls SetSelected back on every button. After a run,
 * ShowGainedGem counts up the gems earned and plays a burst effect.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class PlayerButton : MonoBehaviour {
	public GameObject platformPrefab;
	public GameObject gemPrefab;
	public GameObject gemCountPrefab;
	public GameObject playerPrefab;
	public GameObject lockedPrefab;
	public GameObject infoPrefab;
	public GameObject newPrefab;
	public GameObject gemEffectPrefab;

	private PlayerData charData;
	private tk2dSprite platformSprite;
	private tk2dSprite lockedPlayer;
	private tk2dSpriteAnimator gemAnim;
	private tk2dTextMesh gemCountText;
	private tk2dSpriteAnimator anim;
	private tk2dSpriteAnimator gemEffectAnim;
	private bool isSelected;

	void Awake() {
		anim = playerPrefab.GetComponent<tk2dSpriteAnimator>();
		platformSprite = platformPrefab.GetComponent<tk2dSprite>();
		gemAnim = gemPrefab.GetComponent<tk2dSpriteAnimator>();
		gemEffectAnim = gemEffectPrefab.GetComponent<tk2dSpriteAnimator>();
		gemCountText = gemCountPrefab.GetComponent<tk2dTextMesh>();
		lockedPlayer = lockedPrefab.GetComponent<tk2dSprite>();
	}

	public int GetID()
	{
		// Dummy buttons report -1, which the panel uses to tell them apart from real characters.
		if (charData == null) { return -1; }

		return charData.GetID();
	}

	public void SetDummy() {
		charData = null;
		anim.gameObject.SetActive(false);
		lockedPlayer.gameObject.SetActive(true);
		gemAnim.gameObject.SetActive(false);
		gemCountText.gameObject.SetActive(false);
		gemEffectAnim.gameObject.SetActive(false);
		platformSprite.gameObject.SetActive(true);
		platformSprite.SetSprite("result_prop_01");
		infoPrefab.SetActive(false);
		newPrefab.SetActive(false);
	}

	public void SetData(int id) {
		charData = PlayerManager.Instance.GetDataByID(id);

		// A character counts as locked while its level is below 1.
		bool isLocked = User.Instance.GetPlayerLevel(id) < 1;
		if (!isLocked) {
			anim.gameObject.SetActive(true);
			platformSprite.gameObject.SetActive(true);
			lockedPlayer.gameObject.SetActive(false);
			string animName = string.Format("char{0}Animation", charData.animId);
			anim.Library = Resources.Load(animName, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
			// Play sets stayClip on the animator, and the immediate Stop keeps it still unless
			// this button is currently selected.
			anim.Play("stayClip");
			if (!isSelected) {
				anim.Stop();
			}
			platformSprite.SetSprite("result_prop_00");
		} else {
			anim.gameObject.SetActive(false);
			platformSprite.gameObject.SetActive(false);
			lockedPlayer.gameObject.SetActive(true);

			lockedPlayer.SetSprite(string.Format("result_char_0{0}_0", id));
			infoPrefab.SetActive(false);
		}

		// newPrefab is shown when the user can upgrade this character, whether it is locked or
		// not.
		if (User.Instance.IsUpgradable(id)) {
			newPrefab.SetActive(true);
		} else {
			newPrefab.SetActive(false);
		}

		// Gem widgets are hidden on every refresh. UpdatePlayerButtons shows them again after
		// calling UpdateData, so this order matters.
		gemAnim.gameObject.SetActive(false);
		gemCountText.gameObject.SetActive(false);
		gemEffectAnim.gameObject.SetActive(false);
	}

	public void UpdateData() {
		if (charData != null) {
			SetData(charData.GetID());
		}
	}

	public void SetSelected(bool selected) {
		if (charData == null) { return; }
		isSelected = selected;
		infoPrefab.SetActive(false);

		// Locked buttons have the animator hidden, so selecting one only moves the box and leaves
		// the info badge off.
		if (anim.gameObject.activeSelf) {
			if (selected && User.Instance.GetPlayerLevel(charData.GetID()) >= 1) {
				anim.Play();
				infoPrefab.SetActive(true);
			} else {
				anim.StopAndResetFrame();
			}
		}
	}

	public void OnClick() {
		if (charData == null) { return; }
		if (!GameController.Instance.touchAllowed) { return; }

		// For an unlocked character, the first tap only selects it. A tap on the button that is
		// already selected passes showPopup true and opens the buy popup. A locked character opens
		// the popup on every tap.
		if (User.Instance.GetPlayerLevel(charData.GetID()) >= 1) {
			int id = PlayerPanel.Instance.selectedPlayerButton.GetID();
			bool doSelect = (id == charData.GetID());
			PlayerPanel.Instance.UpdateSelection(charData.GetID(), doSelect);
			if (doSelect) {
				anim.Stop();
			}
		} else {
			PlayerPanel.Instance.UpdateSelection(charData.GetID(), true);
		}
	}

	/// <summary>
	/// The count runs from 0 to count inclusive, 0.1 s per step. For count 3 it shows +0, +1, +2,
	/// +3 over 0.4 s. Then the text scales to 1.2 and back in two 0.2 s steps, and the effect plays
	/// and hides itself when done.
	/// </summary>
	private IEnumerator ShowGem(int count) {
		int gc = 0;
		while (gc <= count) {
			gemCountText.text = string.Format("+{0}", gc);
			yield return new WaitForSeconds(0.1f);
			gc++;
		}

		Sequence mySequence = DOTween.Sequence();
		mySequence.Append(gemCountText.gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.2f));
		mySequence.Append(gemCountText.gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f));
		gemEffectAnim.gameObject.SetActive(true);
		gemEffectAnim.Play();
		gemEffectAnim.AnimationCompleted = GemEffectCompleted;
	}

	private void GemEffectCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c) {
		gemEffectAnim.gameObject.SetActive(false);
	}

	public void ShowGainedGem(int count) {
		if (count > 0) {
			// Playing and then stopping the clip for this character's gemId leaves the right gem
			// frame showing. charData must be set, which the caller ensures by skipping ids below
			// 0.
			gemAnim.Play(string.Format("gem{0}Clip", charData.gemId));
			gemAnim.Stop();
			gemAnim.gameObject.SetActive(true);
			gemCountText.gameObject.SetActive(true);
			StartCoroutine(ShowGem(count));
		}
	}
}
