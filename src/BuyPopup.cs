using UnityEngine;

public class BuyPopup : MonoBehaviour {
	public tk2dTextMesh nameText;
	public tk2dSprite skillSprite;
	public tk2dTextMesh skillText;
	public tk2dTextMesh levelText;
	public tk2dTextMesh gemText;

	private int id;

	public void Show(int id) {
		this.id = id;
		gameObject.SetActive(true);
		UpdateWithIAB();
	}

	/// <summary>
	/// Refreshes an open popup: name, skill, level, and the gems owned against the next level's
	/// price.
	/// </summary>
	public void UpdateWithIAB() {
		if (!gameObject.activeSelf) { return; }
		PlayerData data = PlayerManager.Instance.GetDataByID(id);
		int level = User.Instance.GetPlayerLevel(id);
		nameText.text = data.GetName();
		skillSprite.SetSprite(PlayerData.GetSkillSprite(data.GetSkillID()));
		skillText.text = data.GetSkillDetail(level);
		levelText.text = string.Format(Lang.Instance.Get("level"), level);
		if (level < GameConfig.MAX_LEVEL) {
			gemText.text = string.Format("{0}/{1}", User.Instance.GetGem(data.gemId), data.GetLevelupGems(level));
		} else {
			gemText.text = Lang.Instance.Get("max_level");
		}
	}

	/// <summary>
	/// After a locked hero was picked, the selection goes back to the hero picked before.
	/// </summary>
	public void OnCloseClick() {
		gameObject.SetActive(false);
		PlayerButton prev = PlayerPanel.Instance.prevPlayerButton;
		if (prev != null) {
			PlayerPanel.Instance.UpdateSelection(prev.GetID(), false);
		}
	}

	/// <summary>
	/// Levels the hero up with gems, which unlocks a locked one and makes it the player.
	/// </summary>
	void OnBuyClick() {
		if (!User.Instance.LevelUp(id)) { return; }
		User.Instance.Save();
		PlayerPanel.Instance.UpdatePlayerButtons(false);
		PlayerPanel.Instance.UpdateSelection(id, false);
		UpdateWithIAB();
	}
}
