using UnityEngine;

public class GameController : MonoBehaviour {
	public const float SCREEN_WIDTH = 1280;
	public const float SCREEN_HEIGHT = 720;
	/// <summary>
	/// Pixels per world unit.
	/// </summary>
	public const float CAMERA_SCALE = 100;
	public const float VIEW_WIDTH = SCREEN_WIDTH / CAMERA_SCALE;
	public const float VIEW_HEIGHT = SCREEN_HEIGHT / CAMERA_SCALE;
	/// <summary>
	/// The camera stays this far right of the hero; from the hero's start at 0.5 it is at 2.0,
	/// where MapEffect starts measuring.
	/// </summary>
	private const float CAMERA_OFFSET_X = 1.5f;

	public static GameController Instance;

	public ResultMenu resultMenu;
	public Popup popup;
	public AudioSource audioSource;

	[HideInInspector]
	public bool touchAllowed = true;

	/// <summary>
	/// Gems taken in the current or last run, by gem id.
	/// </summary>
	private int[] gems = new int[GameConfig.CHAR_COUNT];
	private int distance;
	private bool isPlaying;
	private float skillTime;
	private float coolTime;

	void Awake() {
		Instance = this;
		Option.Instance.Load();
		Lang.Instance.Load();
		User.Instance.Load();
		PlayerManager.Instance.Load();
		MapManager.Instance.Load();
	}

	void Start() {
		Hero.Instance.Show(false);
		resultMenu.ShowResult(false);
		resultMenu.UpdateLang();
	}

	public int GetPlayerID() {
		return Option.Instance.Get(OptionData.LAST_PLAYER);
	}

	public void SetPlayerID(int id) {
		Option.Instance.Set(OptionData.LAST_PLAYER, id);
		Option.Instance.Save();
	}

	public int GetGemCount(int heroId) {
		return gems[PlayerManager.Instance.GetGemIdByID(heroId)];
	}

	public int GetDistance() {
		return distance;
	}

	public void AddGem(int gemId, int count) {
		gems[gemId] += count;
	}

	public void PlaySound(AudioClip clip, float volume = 1f) {
		if (Option.Instance.Get(OptionData.SOUND) == 1) {
			audioSource.PlayOneShot(clip, volume);
		}
	}

	public void Vibrate() {
		if (Option.Instance.Get(OptionData.VIBRATION) == 1) {
			Handheld.Vibrate();
		}
	}

	/// <summary>
	/// Either answer of the error popup quits.
	/// </summary>
	public void ExitOnError(string msg) {
		Debug.Log("ExitOnError: " + msg);
		popup.ShowPopup("error", Application.Quit, Application.Quit);
	}

	void OnPlayClick() {
		if (!touchAllowed || isPlaying) { return; }
		resultMenu.gameObject.SetActive(false);
		gems = new int[GameConfig.CHAR_COUNT];
		distance = 0;
		skillTime = 0;
		coolTime = 0;
		Map.Instance.InitPlay();
		Hero.Instance.InitPlayer(GetPlayerID());
		PlayerData data = PlayerManager.Instance.GetDataByID(GetPlayerID());
		IngameUI.Instance.skillButton.GetComponent<tk2dSprite>().SetSprite(PlayerData.GetSkillSprite(data.GetSkillID()));
		FollowHero();
		isPlaying = true;
	}

	void FollowHero() {
		Transform cam = Camera.main.transform;
		cam.position = new Vector3(Hero.Instance.transform.position.x + CAMERA_OFFSET_X, cam.position.y, cam.position.z);
	}

	void Update() {
		if (!isPlaying) { return; }
		Hero.Instance.UpdatePlayer();
		FollowHero();
		distance = (int)Hero.Instance.GetX();

		if (Hero.Instance.IsSkillActive()) {
			skillTime -= Time.deltaTime;
			if (skillTime <= 0) {
				EndSkill(Hero.Instance.GetActiveSkill());
			}
		} else if (coolTime > 0) {
			coolTime -= Time.deltaTime;
		}

		if (Hero.Instance.IsDead()) {
			isPlaying = false;
			Hero.Instance.EndPlay();
			for (int gemId = 0; gemId < gems.Length; gemId++) {
				User.Instance.AddGem(gemId, gems[gemId]);
			}
			User.Instance.UpdateMaxDistance(distance);
			User.Instance.Save();
			resultMenu.gameObject.SetActive(true);
			resultMenu.ShowResult(true);
		}
	}

	/// <summary>
	/// The skill button: starts the hero's skill when none runs and the cooltime has passed. Fly
	/// is first aimed at the rock right of the one the hero is on.
	/// </summary>
	public void StartSkill() {
		if (!isPlaying || Hero.Instance.IsSkillActive() || coolTime > 0) { return; }
		PlayerData data = PlayerManager.Instance.GetDataByID(GetPlayerID());
		int level = User.Instance.GetPlayerLevel(GetPlayerID());
		if (data.GetSkillID() == PlayerData.SKILL_FLY) {
			Hero.Instance.UpdateFlyTarget(Map.Instance.GetCollideRock(false).rightRock);
		}
		skillTime = data.GetSkillValue(level);
		Hero.Instance.SetActiveSkill(data.GetSkillID());
	}

	/// <summary>
	/// Ends the hero's skill and starts the cooltime; the hero calls it himself after teleport and
	/// rebirth.
	/// </summary>
	public void EndSkill(int skillID) {
		if (skillID != Hero.Instance.GetActiveSkill()) { return; }
		Hero.Instance.SetActiveSkill(-1);
		coolTime = PlayerManager.Instance.GetDataByID(GetPlayerID()).GetCooltime(User.Instance.GetPlayerLevel(GetPlayerID()));
	}
}
