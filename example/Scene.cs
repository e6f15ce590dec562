// The host's part, as Unity does it when it loads the scene and runs frames: builds the scene
// under an inactive root with the game's classes and the fields that they use, activates it, runs
// the commands of the start, and tells what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds every object the game's classes expect in their fields, then drives them frame by frame
/// through Host and reads their visible state back as text.
/// </summary>
public class Scene {
	public GameObject root;
	public GameController game;
	public Hero hero;
	public Map map;
	public MapEffect mapEffect;
	public ResultMenu resultMenu;
	public PlayerPanel panel;
	public BuyPopup buyPopup;
	public Popup popup;
	public IngameUI ui;

	static GameObject Make(string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	static T Make<T>(string name, Transform parent) where T : Component, new() {
		return Make(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// Resources.Load with the as cast leaves Library null when no tk2dSpriteAnimation of that name
	/// is found.
	/// </summary>
	static GameObject Animator(string name, Transform parent, string library) {
		tk2dSpriteAnimator anim = Make<tk2dSpriteAnimator>(name, parent);
		anim.Library = Resources.Load(library, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		return anim.gameObject;
	}

	/// <summary>
	/// Builds and activates the scene, then runs its first frame, which shows the result screen.
	/// </summary>
	public Scene() {
		// The root is made inactive before anything is added, so no Awake, OnEnable or Start runs
		// while the fields those methods read are still unset.
		root = new GameObject("Scene");
		root.SetActive(false);
		Transform r = root.transform;
		// Templates sit under a second inactive object, so they stay inactive in the hierarchy
		// after the root is activated and never run as live objects themselves.
		Transform prefabs = Make("Prefabs", r).transform;
		prefabs.gameObject.SetActive(false);

		GameObject cam = Make("Camera", r);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// y is half of VIEW_HEIGHT, 720 / 100 / 2 = 3.6; z -10 puts the camera in front of objects
		// at z 0, and GameController later moves only its x.
		cam.transform.position = new Vector3(2, GameController.VIEW_HEIGHT / 2, -10);

		AudioManager audio = Make<AudioManager>("Audio", r);
		audio.jump = new AudioClip { name = "jump" };
		audio.die = new AudioClip { name = "die" };
		audio.skill = new AudioClip { name = "skill" };
		audio.get = new AudioClip { name = "get" };

		game = Make<GameController>("GameController", r);
		game.audioSource = game.gameObject.AddComponent<AudioSource>();

		popup = Make<Popup>("Popup", r);
		popup.yesObject = Make<tk2dSprite>("yes", popup.transform).gameObject;
		popup.noObject = Make<tk2dSprite>("no", popup.transform).gameObject;
		popup.messageTextObject = Make<tk2dTextMesh>("message", popup.transform);
		// The popup starts closed; Screen appends its message only while IsOpen says so.
		popup.gameObject.SetActive(false);
		game.popup = popup;

		GameObject heroObject = Make("Hero", r);
		heroObject.AddComponent<tk2dSprite>();
		heroObject.AddComponent<tk2dSpriteAnimator>();
		heroObject.AddComponent<BoxCollider2D>();
		heroObject.AddComponent<Rigidbody2D>();
		heroObject.AddComponent<Renderer>();
		hero = heroObject.AddComponent<Hero>();
		// The skill effect is a child of the hero and moves with him; dust, safe and flyTarget
		// hang from the root and stay where they are put.
		hero.skillEffectObject = Animator("skillEffect", heroObject.transform, "skillEffectAnimation");
		hero.dustObject = Animator("dust", r, "dustAnimation");
		hero.safeObject = Animator("safe", r, "safeAnimation");
		hero.flyTargetObject = Make("flyTarget", r);

		map = Make<Map>("Map", r);
		map.BGPanel = Make("BGPanel", r);
		map.BGPanel.AddComponent<Renderer>();
		map.rockPrefab = Make("Rock", prefabs);
		map.rockPrefab.AddComponent<BoxCollider2D>();
		map.rockPrefab.AddComponent<tk2dSprite>();
		map.rockPrefab.AddComponent<Rock>();
		map.gemPrefab = Animator("Gem", prefabs, "gemAnimation");
		map.gemPrefab.tag = "GEM";
		// Gem and gem box get trigger colliders, so the hero overlaps them instead of standing on
		// them, and each is tagged by kind.
		map.gemPrefab.AddComponent<BoxCollider2D>().isTrigger = true;
		map.gemPrefab.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
		map.gemPrefab.AddComponent<Gem>();
		map.gemBoxPrefab = Make("GemBox", prefabs);
		map.gemBoxPrefab.tag = "GEMBOX";
		map.gemBoxPrefab.AddComponent<tk2dSprite>();
		map.gemBoxPrefab.AddComponent<BoxCollider2D>().isTrigger = true;
		map.gemBoxPrefab.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
		map.gemBoxPrefab.AddComponent<GemBox>();
		map.particlePrefab = Animator("Particle", prefabs, "particleAnimation");
		map.particlePrefab.AddComponent<tk2dSprite>();
		map.particlePrefab.AddComponent<Particle>();
		map.fragPrefab = Animator("Frag", prefabs, "fragAnimation");
		map.particlePool = map.gameObject.AddComponent<ObjectPool>();
		map.fragPool = map.gameObject.AddComponent<ObjectPool>();
		mapEffect = Make<MapEffect>("MapEffect", r);
		mapEffect.objects = new GameObject[] { Make("effect0", mapEffect.transform), Make("effect1", mapEffect.transform) };
		mapEffect.objectWidth = GameController.VIEW_WIDTH;
		mapEffect.gameObject.SetActive(false);
		map.mapEffect = mapEffect;

		ui = Make<IngameUI>("IngameUI", r);
		ui.skillButton = Make<tk2dSprite>("skillButton", ui.transform).gameObject;

		resultMenu = Make<ResultMenu>("ResultMenu", r);
		game.resultMenu = resultMenu;
		Transform m = resultMenu.transform;
		// These two labels are not stored in a field; Screen finds them by name, so renaming them
		// breaks Screen.
		Make<tk2dTextMesh>("meterText", m);
		Make<tk2dTextMesh>("maxMeterText", m);
		resultMenu.playButtonObject = Make<tk2dSprite>("playButton", m).gameObject;
		resultMenu.rankingButtonObject = Make("rankingButton", m);
		resultMenu.achievementButtonObject = Make("achievementButton", m);
		resultMenu.gamecenterButtonObject = Make("gamecenterButton", m);
		resultMenu.maxDistObject = Make<tk2dTextMesh>("maxDist", m).gameObject;
		resultMenu.distObject = Make<tk2dTextMesh>("dist", m).gameObject;
		resultMenu.toUpdateObject = Make<tk2dTextMesh>("toUpdate", m).gameObject;
		resultMenu.newRecordObject = Make<tk2dSprite>("newRecord", m).gameObject;
		resultMenu.creditButton = Make("creditButton", m);
		resultMenu.optionButton = Make("optionButton", m);

		// The buy popup and the panel are children of the result menu, so hiding the menu for a
		// run hides them too.
		buyPopup = Make<BuyPopup>("BUYPOPUP", m);
		Transform b = buyPopup.transform;
		buyPopup.nameText = Make<tk2dTextMesh>("name", b);
		buyPopup.skillSprite = Make<tk2dSprite>("skill", b);
		buyPopup.skillText = Make<tk2dTextMesh>("skillDetail", b);
		buyPopup.levelText = Make<tk2dTextMesh>("level", b);
		buyPopup.gemText = Make<tk2dTextMesh>("gems", b);
		buyPopup.gameObject.SetActive(false);

		panel = Make<PlayerPanel>("CHAR_PANEL", m);
		panel.leftArrow = Make<tk2dSprite>("leftArrow", m).gameObject;
		panel.rightArrow = Make<tk2dSprite>("rightArrow", m).gameObject;
		panel.selectBox = Make<tk2dSprite>("selectBox", panel.transform).gameObject;
		// The button template lies under the inactive templates, outside the panel, so Button
		// never matches it.
		PlayerButton button = Make<PlayerButton>("PlayerButton", prefabs);
		Transform p = button.transform;
		button.platformPrefab = Make<tk2dSprite>("platform", p).gameObject;
		button.gemPrefab = Animator("gem", p, "gemAnimation");
		button.gemCountPrefab = Make<tk2dTextMesh>("gemCount", p).gameObject;
		button.playerPrefab = Animator("player", p, "char0Animation");
		button.playerPrefab.AddComponent<tk2dSprite>();
		button.lockedPrefab = Make<tk2dSprite>("locked", p).gameObject;
		button.infoPrefab = Make("info", p);
		button.newPrefab = Make("new", p);
		button.gemEffectPrefab = Animator("gemEffect", p, "gemEffectAnimation");
		panel.playerButtonPrefab = button.gameObject;

		// Activation runs the Awake of the components in the hierarchy, GameController's loading
		// of the data among them; Start waits for the first frame.
		root.SetActive(true);
		Frames(1);
	}

	/// <summary>
	/// Stops early once Host flags a quit; n of zero or less runs no frame.
	/// </summary>
	public void Frames(int n) {
		for (int i = 0; i < n && !Host.quit; i++) {
			Host.Frame();
		}
	}

	/// <summary>
	/// The key is down for exactly that many frames, then released, e.g. right 30 holds the right
	/// arrow for 30 frames.
	/// </summary>
	void Hold(KeyCode key, int frames) {
		Host.Press(key);
		Frames(frames);
		Host.Release(key);
	}

	/// <summary>
	/// First throws InvalidOperationException when no button has the id, e.g. select with an id
	/// past the last hero; GetComponentsInChildren skips inactive buttons by default.
	/// </summary>
	public PlayerButton Button(int id) {
		return panel.GetComponentsInChildren<PlayerButton>().First(pb => pb.GetID() == id);
	}

	/// <summary>
	/// Runs one command of the start; false for one it does not know. A button is clicked as
	/// tk2d does it, by sending the handler's name to the button's target.
	/// </summary>
	public bool Run(string command) {
		// Main passes no blank line, so w[0] exists; the second word is the count, 1 when absent,
		// and int.Parse throws on a word that is not a number.
		string[] w = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		int n = w.Length > 1 ? int.Parse(w[1]) : 1;
		// Key and wait commands return at once since their frames already ran; clicks break out to
		// run one more frame so their effects take hold before Screen.
		switch (w[0]) {
		case "play": game.gameObject.SendMessage("OnPlayClick"); break;
		case "left": Hold(KeyCode.LeftArrow, n); return true;
		case "right": Hold(KeyCode.RightArrow, n); return true;
		case "wait": Frames(n); return true;
		case "jump": Hold(KeyCode.Space, 1); return true;
		case "skill": ui.gameObject.SendMessage("OnSkillClick"); break;
		// The number picks the button whose GetID equals it, not its position in the panel.
		case "select": Button(n).gameObject.SendMessage("OnClick"); break;
		case "page": panel.gameObject.SendMessage(n == 0 ? "OnLeftClick" : "OnRightClick"); break;
		case "buy": buyPopup.gameObject.SendMessage("OnBuyClick"); break;
		case "close": buyPopup.gameObject.SendMessage("OnCloseClick"); break;
		case "yes": popup.gameObject.SendMessage("YesClicked"); break;
		case "no": popup.gameObject.SendMessage("NoClicked"); break;
		default: return false;
		}
		Frames(1);
		return true;
	}

	static string Text(GameObject go) {
		return go.GetComponent<tk2dTextMesh>().text;
	}

	static string Sprite(GameObject go) {
		return go.GetComponent<tk2dSprite>().CurrentSprite.name;
	}

	/// <summary>
	/// What the screen shows: the result screen with its buttons and open popup, or the run.
	/// </summary>
	public string Screen() {
		string s;
		// An active result menu means no run is on: OnPlayClick hides it and the death branch of
		// GameController.Update shows it again.
		if (resultMenu.gameObject.activeSelf) {
			s = string.Format("RESULT {0} {1} | {2} {3} | play: {4}", Text(resultMenu.distObject), Text(resultMenu.transform.Find("meterText").gameObject),
				Text(resultMenu.maxDistObject), Text(resultMenu.transform.Find("maxMeterText").gameObject), Sprite(resultMenu.playButtonObject));
			if (resultMenu.newRecordObject.activeSelf) {
				s += "\nnew record: " + Sprite(resultMenu.newRecordObject);
			}
			// One line per hero: * marks the selected one, level 0 reads locked, gems are those
			// owned of its gem id, and the two markers follow only while shown.
			for (int id = 0; id < GameConfig.CHAR_COUNT; id++) {
				PlayerButton pb = Button(id);
				s += string.Format("\n{0} {1} {2} gems {3}{4}{5}", id == panel.selectedPlayerButton.GetID() ? "*" : " ", id,
					User.Instance.GetPlayerLevel(id) > 0 ? "Lv." + User.Instance.GetPlayerLevel(id) : "locked", User.Instance.GetGem(PlayerManager.Instance.GetGemIdByID(id)),
					pb.gemCountPrefab.activeSelf ? " gained " + Text(pb.gemCountPrefab) : "", pb.newPrefab.activeSelf ? " (can level up)" : "");
			}
			// The invariant culture keeps a dot as the decimal mark on any locale, e.g. 0.00.
			s += string.Format("\nselected: {0}; page at x {1}", panel.selectedPlayerButton.GetID(), panel.transform.position.x.ToString("F2", CultureInfo.InvariantCulture));
			if (buyPopup.gameObject.activeSelf) {
				s += string.Format("\nBUY {0} | {1} | {2} | {3} | gems {4}", buyPopup.nameText.text, buyPopup.skillSprite.CurrentSprite.name,
					buyPopup.skillText.text, buyPopup.levelText.text, buyPopup.gemText.text);
			}
		} else {
			// Dead comes before any clip name and no clip reads -; gems are this run's counts per
			// hero joined by commas, and x 3.25 gives distance 3.
			Vector3 pos = hero.transform.position;
			tk2dSpriteAnimationClip clip = hero.GetComponent<tk2dSpriteAnimator>().CurrentClip;
			s = string.Format(CultureInfo.InvariantCulture, "RUN x {0:F2} y {1:F2} {2}{3} skill {4} gems {5} distance {6}", pos.x, pos.y,
				hero.IsDead() ? "dead" : clip == null ? "-" : clip.name, hero.safeObject.activeSelf ? " safe" : "", hero.GetActiveSkill(),
				string.Join(",", Enumerable.Range(0, GameConfig.CHAR_COUNT).Select(game.GetGemCount)), game.GetDistance());
		}
		if (popup.IsOpen()) {
			s += "\nPOPUP " + popup.messageTextObject.text;
		}
		return s;
	}
}
