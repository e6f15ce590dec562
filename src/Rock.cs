using UnityEngine;

/// <summary>
/// One block of a map column, its pivot at its middle. A hole is a rock that is not active.
/// </summary>
public class Rock : MonoBehaviour {
	[HideInInspector]
	public Rock rightRock;

	private int gridHeight;

	/// <summary>
	/// Sizes the collider to gridHeight grids and puts the rock's bottom at bottomY.
	/// </summary>
	public void Init(float x, float bottomY, int gridHeight) {
		this.gridHeight = gridHeight;
		GetComponent<BoxCollider2D>().size = new Vector2(Map.GRID_SCALE, gridHeight * Map.GRID_SCALE);
		SetBottom(x, bottomY);
	}

	public void SetBottom(float x, float bottomY) {
		transform.position = new Vector3(x, bottomY + gridHeight * Map.GRID_SCALE / 2, 0);
	}

	public int GetGridHeight() {
		return gridHeight;
	}

	public bool IsActive() {
		return gameObject.activeSelf;
	}

	/// <summary>
	/// The rock breaks and is gone for the turn.
	/// </summary>
	public void Demolish() {
		gameObject.SetActive(false);
	}
}
