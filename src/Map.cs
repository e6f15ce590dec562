using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the run as a row of columns one grid wide from x = 0, each a floor block (down rock) with
/// an up rock above it, and moves the up rocks down and up in turns.
/// </summary>
public class Map : MonoBehaviour {
	public const float GRID_SCALE = GameController.VIEW_HEIGHT / 12;
	/// <summary>
	/// Up rocks are 12 grids tall; resting, their bottom is at the top of the view, above the
	/// hero's start at y 6.
	/// </summary>
	private const int UP_ROCK_GRIDS = 12;
	private const float UP_REST_Y = GameController.VIEW_HEIGHT;
	/// <summary>
	/// The first columns always have a floor, so the hero lands where he starts.
	/// </summary>
	private const int SAFE_COLUMNS = 3;
	private const int PARTICLE_COUNT = 8;
	private const int FRAG_COUNT = 6;
	private const float SHAKE_X = 0.05f;

	private enum TURN {
		UP_STOP,
		SHAKE,
		DOWN,
		DOWN_STOP,
		UP
	}

	private class Column {
		public Rock down;
		public Rock up;
		/// <summary>
		/// The lowest the up rock's bottom comes: the floor, or one grid above it for a half hole.
		/// </summary>
		public float stopY;
	}

	public static Map Instance;

	public int upRockLayer = 8;
	public int downRockLayer = 9;
	public int defaultLayer = 0;
	/// <summary>
	/// The floor line that the down rocks stand on.
	/// </summary>
	public float baseY = 0f;
	public GameObject BGPanel;
	public GameObject rockPrefab;
	public GameObject gemPrefab;
	public GameObject gemBoxPrefab;
	public GameObject particlePrefab;
	public GameObject fragPrefab;
	public ObjectPool particlePool;
	public ObjectPool fragPool;
	public MapEffect mapEffect;

	private List<Column> columns = new List<Column>();
	/// <summary>
	/// Columns laid since the run began; the next one starts at columnCount * GRID_SCALE.
	/// </summary>
	private int columnCount;
	private List<GameObject> gems = new List<GameObject>();
	private List<Particle> particles = new List<Particle>();
	private MapData data;
	private int turn;
	private TURN phase;
	private float phaseTime;
	/// <summary>
	/// How far the up rocks have come down from rest.
	/// </summary>
	private float drop;
	private float extraStopDuration;
	private bool upRockSlide;
	private bool isPlaying;

	void Awake() {
		Instance = this;
		particlePool.Init(particlePrefab, PARTICLE_COUNT, BGPanel.transform);
		fragPool.Init(fragPrefab, FRAG_COUNT, transform);
	}

	public void InitPlay() {
		foreach (Column c in columns) {
			Destroy(c.down.gameObject);
			Destroy(c.up.gameObject);
		}
		columns.Clear();
		columnCount = 0;
		turn = 0;
		data = MapManager.Instance.GetData(turn);
		LayColumns(0);
		StartTurn();

		foreach (Particle p in particles) {
			p.SetActive(false, false);
		}
		particles.Clear();
		for (int i = 0; i < PARTICLE_COUNT; i++) {
			Particle p = particlePool.Create().GetComponent<Particle>();
			p.InitWith(Random.Range(0, GameController.VIEW_WIDTH * 2), Random.Range(GRID_SCALE * 4, GameController.VIEW_HEIGHT), Random.Range(0, 6));
			particles.Add(p);
		}
		mapEffect.InitPlay();
		isPlaying = true;
	}

	/// <summary>
	/// Keeps columns one view width ahead of heroX and drops those one view width behind.
	/// </summary>
	void LayColumns(float heroX) {
		while (columnCount * GRID_SCALE < heroX + GameController.VIEW_WIDTH) {
			float x = columnCount * GRID_SCALE + GRID_SCALE / 2;
			Column c = new Column();
			c.down = NewRock(downRockLayer, x, baseY, Random.Range(1, data.maxHeight + 1));
			c.down.gameObject.SetActive(columnCount < SAFE_COLUMNS || Random.Range(0, 100) >= data.holeBottomPercent);
			c.up = NewRock(upRockLayer, x, UP_REST_Y - drop, UP_ROCK_GRIDS);
			if (columns.Count > 0) {
				columns[columns.Count - 1].down.rightRock = c.down;
				columns[columns.Count - 1].up.rightRock = c.up;
			}
			DrawUpRock(c);
			columns.Add(c);
			columnCount++;
		}
		while (columns[0].down.transform.position.x < heroX - GameController.VIEW_WIDTH) {
			Destroy(columns[0].down.gameObject);
			Destroy(columns[0].up.gameObject);
			columns.RemoveAt(0);
		}
	}

	Rock NewRock(int layer, float x, float bottomY, int gridHeight) {
		GameObject go = Instantiate(rockPrefab) as GameObject;
		go.layer = layer;
		go.transform.parent = transform;
		Rock rock = go.GetComponent<Rock>();
		rock.Init(x, bottomY, gridHeight);
		return rock;
	}

	float FloorY(Column c) {
		return c.down.IsActive() ? baseY + c.down.GetGridHeight() * GRID_SCALE : baseY;
	}

	/// <summary>
	/// An up rock is a hole (not active) by holeOutPercent, else a half hole by holeHalfPercent.
	/// </summary>
	void DrawUpRock(Column c) {
		c.up.gameObject.SetActive(Random.Range(0, 100) >= data.holeOutPercent);
		c.stopY = FloorY(c) + (Random.Range(0, 100) < data.holeHalfPercent ? GRID_SCALE : 0);
	}

	/// <summary>
	/// A turn takes its row of the map table; the up rocks are drawn anew and the turn's gems laid.
	/// </summary>
	void StartTurn() {
		data = MapManager.Instance.GetData(turn);
		phase = TURN.UP_STOP;
		phaseTime = 0;
		drop = 0;
		upRockSlide = true;
		foreach (Column c in columns) {
			DrawUpRock(c);
		}
		PlaceGems();
	}

	/// <summary>
	/// The turn's entry of the row's gem pattern gives the count, laid in the far half of the view
	/// ahead, each of a hero's gem id; type 1 puts them all in one GemBox.
	/// </summary>
	void PlaceGems() {
		foreach (GameObject g in gems) {
			Destroy(g);
		}
		gems.Clear();
		int count = data.gemData.turns[turn % GemData.GEM_TURNS];
		int first = columns.Count - (int)(GameController.VIEW_WIDTH / 2 / GRID_SCALE);
		for (int i = 0; i < count; i++) {
			Column c = columns[Random.Range(first, columns.Count)];
			int gemId = PlayerManager.Instance.GetGemIdByID(Random.Range(0, GameConfig.CHAR_COUNT));
			float x = c.down.transform.position.x;
			GameObject g = Instantiate(data.gemData.type == 1 ? gemBoxPrefab : gemPrefab) as GameObject;
			g.transform.parent = transform;
			gems.Add(g);
			if (data.gemData.type == 1) {
				g.GetComponent<GemBox>().Init(gemId, count, x, FloorY(c) + GRID_SCALE);
				return;
			}
			g.GetComponent<Gem>().Init(gemId, x, FloorY(c) + GRID_SCALE);
		}
	}

	void NextPhase(TURN next) {
		phase = next;
		phaseTime = 0;
	}

	/// <summary>
	/// A turn: rest up, shake, slide down at downVelY, rest down, go back up. The up rocks hold
	/// still while the stop skill runs.
	/// </summary>
	void Update() {
		if (!isPlaying || Hero.Instance.IsDead()) { return; }
		LayColumns(Hero.Instance.transform.position.x);
		if (Hero.Instance.GetActiveSkill() == PlayerData.SKILL_STOP) { return; }

		phaseTime += Time.deltaTime;
		float shakeX = 0;
		switch (phase) {
		case TURN.UP_STOP:
			if (phaseTime >= data.upStopDuration + extraStopDuration) {
				extraStopDuration = 0;
				NextPhase(TURN.SHAKE);
			}
			break;
		case TURN.SHAKE:
			shakeX = (int)(phaseTime / Time.deltaTime) % 2 == 0 ? SHAKE_X : -SHAKE_X;
			if (phaseTime >= data.upShakeDuration) {
				NextPhase(TURN.DOWN);
			}
			break;
		case TURN.DOWN:
			if (!upRockSlide) {
				NextPhase(TURN.DOWN_STOP);
				break;
			}
			drop += data.downVelY * Time.deltaTime;
			if (drop >= UP_REST_Y - baseY) {
				drop = UP_REST_Y - baseY;
				Hero.Instance.ShowSafe();
				NextPhase(TURN.DOWN_STOP);
			}
			break;
		case TURN.DOWN_STOP:
			if (phaseTime >= data.downStopDuration) {
				NextPhase(TURN.UP);
			}
			break;
		case TURN.UP:
			drop -= data.downVelY * Time.deltaTime;
			if (drop <= 0) {
				turn++;
				StartTurn();
			}
			break;
		}
		foreach (Column c in columns) {
			c.up.SetBottom(c.down.transform.position.x + shakeX, System.Math.Max(UP_REST_Y - drop, c.stopY));
		}
	}

	/// <summary>
	/// The rock of the column at the hero's x: the up rock or the floor block.
	/// </summary>
	public Rock GetCollideRock(bool isUp) {
		int i = (int)(Hero.Instance.transform.position.x / GRID_SCALE) - (columnCount - columns.Count);
		Column c = columns[System.Math.Min(System.Math.Max(i, 0), columns.Count - 1)];
		return isUp ? c.up : c.down;
	}

	/// <summary>
	/// The up rocks rest s seconds longer before they next come down.
	/// </summary>
	public void SetExtraStopDuration(float s) {
		extraStopDuration = s;
	}

	/// <summary>
	/// With false, the up rocks stop where they are for this turn.
	/// </summary>
	public void SetUpRockSlide(bool slide) {
		upRockSlide = slide;
	}

	public void Blink() {
		StartCoroutine(BlinkBG());
	}

	IEnumerator BlinkBG() {
		Renderer bg = BGPanel.GetComponent<Renderer>();
		for (int i = 0; i < 6; i++) {
			bg.enabled = !bg.enabled;
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// A fragment from the pool, shown at x, y until its clip ends.
	/// </summary>
	public void CreateRockFrag(float x, float y) {
		GameObject frag = fragPool.Create();
		if (frag == null) { return; }
		frag.transform.position = new Vector3(x, y, -1);
		frag.SetActive(true);
		tk2dSpriteAnimator anim = frag.GetComponent<tk2dSpriteAnimator>();
		anim.AnimationCompleted = FragCompleted;
		anim.Play();
	}

	void FragCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c) {
		a.gameObject.SetActive(false);
	}
}
