/*
 * Moves this object left by however far the main camera moved right since the last frame, and
 * pulls its x offset back by 12.8 units once it passes -12.8, so the strip can repeat.
 */
using UnityEngine;

public class MapEffect : MonoBehaviour {

	public GameObject[] objects;

	private float leftLimit;
	private float rightLimit;
	public float objectWidth;
	private float prevCameraX;
	private float xpos;

	// Use this for initialization
	void Start () {
		rightLimit = objectWidth;
	}
	
	public void InitPlay()
	{
		prevCameraX = 2.0f;
		xpos = 0.0f;
		transform.position = new Vector3(0, transform.position.y, transform.position.z);
		gameObject.SetActive(true);
	}

	// Update is called once per frame
	void Update () {
		// If the camera goes from x 2.0 to 2.3, xpos drops by 0.3. A single 12.8 step is added
		// only after xpos falls below -12.8.
		xpos -= UnityEngine.Camera.main.transform.position.x - prevCameraX;
		if (xpos < -12.8) {
			xpos += 12.8f;
		}
		transform.position = new Vector3(xpos, transform.position.y, transform.position.z);
		prevCameraX = UnityEngine.Camera.main.transform.position.x;
	}
}
